/*
 * Public entry point for building response objects, which exposes only their interfaces because
 * the concrete types are internal. Overloads taking ResponseErrorCode serve the common case, while
 * TEnum overloads accept any enum as the code. Paged variants take a total, a start index and a
 * page size, and derive the next index and page count from them before storing.
 */
using Jalvavik.Api.Core.Abstract;
using Jalvavik.Api.Core.Enums;

namespace Jalvavik.Api.Core.Response.Factory;

public static class ApiResponseFactory
{
    /// <summary>
    /// A null response yields a list whose TotalCount is 0.
    /// </summary>
    public static IApiListResponse<T> CreateListResponse<T>(
        ResponseErrorCode errorCode, IEnumerable<T> response = null, string message = "Success")
        where T : BaseApiResponseDto
        => ApiListResponse<T>.Create(errorCode, response, message);

    /// <summary>
    /// Codes from other enums are stored as given, but AsActionResult turns them into status 500.
    /// </summary>
    public static IApiListResponse<T> CreateListResponse<T, TEnum>(
        TEnum errorCode, IEnumerable<T> response = null, string message = "Success")
        where T : BaseApiResponseDto
        where TEnum : Enum
        => ApiListResponse<T>.Create(errorCode, response, message);

    public static IApiPagedListRawResponse CreatePagedListRawResponse<TEnum>(
        IEnumerable<object> response, TEnum errorCode, string message = "Success")
        where TEnum : Enum
        => ApiPagedListRawResponse.Create(response, errorCode, message);

    /// <summary>
    /// The paging values are derived from begin and count rather than passed in.
    /// </summary>
    public static IApiPagedListRawResponse CreatePagedListRawResponse<TEnum>(
        IEnumerable<object> response, int totalCount, int begin, int count, ResponseErrorCode errorCode, string message = "Success")
        where TEnum : Enum
    {
        var currIndex = begin;
        var nextIndex = Math.Min(begin + count, totalCount);
        // count must be above zero for a sensible page count. For example, totalCount 45, begin 40
        // and count 10 give nextIndex min(50, 45) = 45 and pageCount ceil(4.5) = 5.
        var pageCount = (int)Math.Ceiling((double)totalCount / count);

        return ApiPagedListRawResponse.Create(response, totalCount, pageCount, nextIndex, currIndex, errorCode, message);
    }

    /// <summary>
    /// Uses the same paging arithmetic as the raw variant.
    /// </summary>
    public static IApiPagedListResponse<T> CreatePagedListResponse<T>(
        IEnumerable<T> response, int totalCount, int begin, int count, ResponseErrorCode errorCode, string message = "Success")
        where T : BaseApiResponseDto
    {
        var currIndex = begin;
        var nextIndex = Math.Min(begin + count, totalCount);
        var pageCount = (int)Math.Ceiling((double)totalCount / count);

        return ApiPagedListResponse<T>.Create(response, totalCount, pageCount, nextIndex, currIndex, errorCode, message);
    }

    public static IApiPagedListResponse<T> CreatePagedListResponse<T, TEnum>(
        IEnumerable<T> response, int totalCount, int begin, int count, TEnum errorCode, string message = "Success")
        where T : BaseApiResponseDto
        where TEnum : Enum
    {
        var currIndex = begin;
        var nextIndex = Math.Min(begin + count, totalCount);
        var pageCount = (int)Math.Ceiling((double)totalCount / count);

        return ApiPagedListResponse<T>.Create(response, totalCount, pageCount, nextIndex, currIndex, errorCode, message);
    }

    /// <summary>
    /// Without paging arguments the list reports total 0 and one page.
    /// </summary>
    public static IApiPagedListResponse<T> CreatePagedListResponse<T>(
        IEnumerable<T> response, ResponseErrorCode errorCode, string message = "Success")
        where T : BaseApiResponseDto
        => ApiPagedListResponse<T>.Create(response, errorCode, message);

    public static IApiPagedListResponse<T> CreatePagedListResponse<T, TEnum>(
        IEnumerable<T> response, TEnum errorCode, string message = "Success")
        where T : BaseApiResponseDto
        where TEnum : Enum
        => ApiPagedListResponse<T>.Create(response, errorCode, message);

    /// <summary>
    /// The payload may be omitted, leaving Response null.
    /// </summary>
    public static IApiResponse<T> Create<T>(
        ResponseErrorCode errorCode, T? response = null, string message = "Success")
        where T : BaseApiResponseDto
        => ApiResponse<T>.Create(errorCode, response, message);

    public static IApiResponse<TResponse> Create<TResponse, TEnum>(
        TEnum errorCode, TResponse? response = null, string message = "Success")
        where TResponse : BaseApiResponseDto
        where TEnum : Enum
        => ApiResponse<TResponse>.Create(errorCode, response, message);

    /// <summary>
    /// ApiControllerResponses uses this for its string-message overloads.
    /// </summary>
    public static IApiResponseMessage Create(ResponseErrorCode errorCode, string message)
        => ApiResponseMessage.Create(errorCode, message);

    public static IApiResponseMessage Create<TEnum>(TEnum errorCode, string message)
        where TEnum : Enum
        => ApiResponseMessage.Create(errorCode, message);
}
