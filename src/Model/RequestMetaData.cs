/*
 * Carries the request origin that ApiContextFilterAttribute stores on the HttpContext.
 */
namespace Jalvavik.Api.Core.Model
{
    public class RequestMetaData
    {
        public required string RequestOrigin { get; set; }
    }
}
