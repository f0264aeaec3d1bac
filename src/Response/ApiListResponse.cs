/*
 * Wraps a sequence of payloads with an error code and message. The protected constructor means
 * instances come from Create.
 */
using Jalvavik.Api.Core.Abstract;

namespace Jalvavik.Api.Core.Response;

internal class ApiListResponse<TResponse> : BaseApiResponse, IApiListResponse<TResponse>
    where TResponse : BaseApiResponseDto
{
    protected ApiListResponse(Enum errorCode, string message, IEnumerable<TResponse> response)
        : base(errorCode, message)
    {
        Response = response;
    }

    public IEnumerable<TResponse> Response { get; private set; }
    /// <summary>
    /// Count() may enumerate the sequence on each read, re-running a lazy query; a null sequence
    /// gives 0.
    /// </summary>
    public int TotalCount => Response?.Count() ?? 0;

    public static ApiListResponse<TResponse> Create(
        Enum errorCode, IEnumerable<TResponse>? response = null, string message = "Success")
        => new(errorCode, message, response);
}
