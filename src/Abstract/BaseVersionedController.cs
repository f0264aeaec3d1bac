using Microsoft.AspNetCore.Mvc;
using Jalvavik.Api.Core.Model;

namespace Jalvavik.Api.Core.Abstract
{
    /// <summary>
    /// Class BaseVersionedController.
    /// Implements the <see cref="Jalvavik.Api.Core.Abstract.BaseContextController" />
    /// </summary>
    /// <seealso cref="Jalvavik.Api.Core.Abstract.BaseContextController" />
    [Route("api/v{version:apiVersion}/[controller]")]
    public abstract class BaseVersionedController<T> : BaseContextController<T> where T : class, IContextMetaData
    {
    }
}
