/*
 * Runs as an authorization filter on a controller or action, before the action executes. It wraps
 * the origin from GetOrigin in a new RequestMetaData and stores it on the HttpContext. It never
 * short-circuits the request and completes synchronously.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using Jalvavik.Api.Core.Model;
using Jalvavik.Api.Core.Extensions;
using Jalvavik.Api.Core.Response;

namespace Jalvavik.Api.Core.Filters;


[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
public class ApiContextFilterAttribute : Attribute, IAsyncAuthorizationFilter
{
    public virtual Task OnAuthorizationAsync(AuthorizationFilterContext context)
    {
        RequestMetaData metaData = new()
        {
            RequestOrigin = context.HttpContext.GetOrigin()
        };
        context.HttpContext.SetRequestMetaData(metaData);
        return Task.CompletedTask;
    }

}
