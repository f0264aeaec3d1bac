using Microsoft.AspNetCore.Mvc;
using Jalvavik.Api.Core.Attributes;
using Jalvavik.Api.Core.Filters;
using Jalvavik.Api.Core.Model;
using System.Diagnostics.CodeAnalysis;

namespace Jalvavik.Api.Core.Abstract
{
    /// <summary>
    /// Class BaseContextController.
    /// Implements the <see cref="Microsoft.AspNetCore.Mvc.ControllerBase" />
    /// </summary>
    /// <seealso cref="Microsoft.AspNetCore.Mvc.ControllerBase" />
    [CamelCaseControllerModelConvention]
    [ApiController]
    [ValidateModelFilter]
    public abstract class BaseContextController<T> : ControllerBase where T : class, IContextMetaData
    {
        /// <summary>
        /// The pagination default count
        /// </summary>
        protected const int PaginationDefaultCount = 20;

        /// <summary>
        /// These are cached per controller instance, which lives for a single request.
        /// </summary>
        private T? _metadata = null;
        private RequestMetaData? _requestMetaData = null;

        /// <summary>
        /// Gets the metadata.
        /// </summary>
        /// <value>The metadata.</value>
        /// <exception cref="InvalidOperationException">ContextMetaData is missing or invalid.</exception>
        protected T MetaData
        {
            get
            {
                if (_metadata != null)
                {
                    return _metadata;
                }

                // Throws when the item is missing or is not of type T, for example when no filter
                // stored context data for this request.
                if (!TryGetContextMetaData(out _metadata))
                {
                    throw new InvalidOperationException("ContextMetaData is missing or invalid.");
                }

                return _metadata;
            }
        }

        /// <summary>
        /// Tries to get the context metadata from HttpContext.
        /// </summary>
        /// <param name="metaData">The extracted metadata, if available.</param>
        /// <returns>True if metadata was successfully retrieved; otherwise, false.</returns>
        protected bool TryGetContextMetaData([NotNullWhen(true)] out T? metaData)
        {
            metaData = null;
            // The item key must match the key used by whatever stores it earlier in the pipeline;
            // a stored value of another type counts as missing.
            if (HttpContext.Items["ContextMetaData"] is T contextMetaData)
            {
                metaData = contextMetaData;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the REQ metadata.
        /// </summary>
        /// <exception cref="InvalidOperationException">RequestMetaData is missing or invalid.</exception>
        protected RequestMetaData RequestMetaData
        {
            get
            {
                if (_requestMetaData != null)
                {
                    return _requestMetaData;
                }

                if (!TryGetRequestMetaData(out _requestMetaData))
                {
                    throw new InvalidOperationException("RequestMetaData is missing or invalid.");
                }

                return _requestMetaData;
            }
        }

        /// <summary>
        /// Tries to get the request metadata from HttpContext.
        /// </summary>
        /// <param name="metaData">The extracted metadata, if available.</param>
        /// <returns>True if metadata was successfully retrieved; otherwise, false.</returns>
        protected bool TryGetRequestMetaData([NotNullWhen(true)] out RequestMetaData? metaData)
        {
            metaData = null;
            // The lookup uses the key "RequestMetaData" and fails if the item is absent or of
            // another type.
            if (HttpContext.Items["RequestMetaData"] is RequestMetaData contextMetaData)
            {
                metaData = contextMetaData;
                return true;
            }

            return false;
        }
    }
}
