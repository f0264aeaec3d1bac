/*
 * Public view of a paged response whose items are untyped objects, not BaseApiResponseDto
 * payloads.
 */
namespace Jalvavik.Api.Core.Response;

public interface IApiPagedListRawResponse : IApiResponseMessage
{
    int TotalCount { get; }
    int PageCount { get; }
    int NextIndex { get; }
    int CurrentIndex { get; }
    IEnumerable<object> Response { get; }
}
