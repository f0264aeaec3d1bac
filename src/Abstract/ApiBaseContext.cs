using Microsoft.AspNetCore.Mvc;
using Jalvavik.Api.Core.Filters;
using Jalvavik.Api.Core.Model;
using System.Diagnostics.CodeAnalysis;

namespace Jalvavik.Api.Core.Abstract
{
    /// <summary>
    /// Class ApiBaseController.
    /// Implements the <see cref="Jalvavik.Api.Core.Abstract.BaseVersionedController" />
    /// </summary>
    /// <seealso cref="Jalvavik.Api.Core.Abstract.BaseVersionedController" />
    [ApiContextFilter]
    public abstract class ApiBaseController : BaseVersionedController<NonAuthenticatedContextMetaData>
    {
        protected ApiBaseController() { }
    }

    /// <summary>
    /// Class ApiBaseContextController.
    /// Implements the <see cref="Jalvavik.Api.Core.Abstract.BaseVersionedController" />
    /// </summary>
    /// <seealso cref="Jalvavik.Api.Core.Abstract.BaseVersionedController" />
    [Produces("application/json")]
    [Consumes("application/json")]
    public abstract class ApiBaseContextController<T> : BaseVersionedController<T> where T : class, IContextMetaData
    {
        protected ApiBaseContextController() { }
    }

    /// <summary>
    /// Class ApiBaseXmlContextController.
    /// Implements the <see cref="Jalvavik.Api.Core.Abstract.BaseVersionedController" />
    /// </summary>
    /// <seealso cref="Jalvavik.Api.Core.Abstract.BaseVersionedController" />
    [Produces("application/xml")]
    [Consumes("application/xml")]
    public abstract class ApiBaseXmlContextController<T> : BaseVersionedController<T> where T : class, IContextMetaData
    {
        protected ApiBaseXmlContextController() { }
    }
}
