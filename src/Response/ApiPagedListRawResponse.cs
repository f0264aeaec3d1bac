/*
 * Paged list of untyped objects. It carries the total count, page count and next and current
 * indexes alongside the code and message inherited from BaseApiResponse.
 */
using Jalvavik.Api.Core.Abstract;

namespace Jalvavik.Api.Core.Response;

internal class ApiPagedListRawResponse : BaseApiResponse, IApiPagedListRawResponse
{
    /// <summary>
    /// Unpaged form: total 0, one page and both indexes 0, whatever the response holds.
    /// </summary>
    protected ApiPagedListRawResponse(string message, IEnumerable<object> response, Enum errorCode)
        : this(message, 0, 1, 0, 0, response, errorCode)
    { }

    protected ApiPagedListRawResponse(
        string message, int totalCount, int pageCount, int nextIndex, int currentIndex, IEnumerable<object> response, Enum errorCode)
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
    public IEnumerable<object> Response { get; }

    /// <summary>
    /// Values are stored exactly as given; ApiResponseFactory derives them from begin and count.
    /// </summary>
    public static ApiPagedListRawResponse Create(
        IEnumerable<object> response, int totalCount, int pageCount, int nextIndex, int currentIndex, Enum errorCode, string message = "Success")
        => new(message, totalCount, pageCount, nextIndex, currentIndex, response, errorCode);

    public static ApiPagedListRawResponse Create(IEnumerable<object> response, Enum errorCode, string message = "Success")
        => new(message, response, errorCode);
}
