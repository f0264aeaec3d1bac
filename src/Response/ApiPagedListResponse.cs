/*
 * Typed counterpart of the raw paged list. Items must derive from BaseApiResponseDto, and
 * TotalCount here is the stored total rather than a count of Response.
 */
using Jalvavik.Api.Core.Abstract;

namespace Jalvavik.Api.Core.Response;

internal class ApiPagedListResponse<TResponse> : BaseApiResponse, IApiPagedListResponse<TResponse>
    where TResponse : BaseApiResponseDto
{
    /// <summary>
    /// Unpaged form: total 0, one page and both indexes 0, so TotalCount reads 0 even when items
    /// are present.
    /// </summary>
    protected ApiPagedListResponse(string message, IEnumerable<TResponse> response, Enum errorCode)
        : this(message, 0, 1, 0, 0, response, errorCode)
    { }

    protected ApiPagedListResponse(
        string message, int totalCount, int pageCount, int nextIndex, int currentIndex, IEnumerable<TResponse> response, Enum errorCode)
        : base(errorCode, message)
    {
        TotalCount = totalCount;
        PageCount = pageCount;
        NextIndex = nextIndex;
        CurrentIndex = currentIndex;
        Response = response;
    }

    public int TotalCount { get; }
    public int PageCount { get; }
    public int NextIndex { get; }
    public int CurrentIndex { get; }
    public IEnumerable<TResponse> Response { get; }

    /// <summary>
    /// Paging values are stored as passed, without checks.
    /// </summary>
    public static ApiPagedListResponse<TResponse> Create(
        IEnumerable<TResponse> response, int totalCount, int pageCount, int nextIndex, int currentIndex, Enum errorCode, string message = "Success")
        => new(message, totalCount, pageCount, nextIndex, currentIndex, response, errorCode);

    public static ApiPagedListResponse<TResponse> Create(IEnumerable<TResponse> response, Enum errorCode, string message = "Success")
        => new(message, response, errorCode);
}
