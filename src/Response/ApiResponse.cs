/*
 * Wraps a single payload with an error code and message, creatable only through Create.
 */
using Jalvavik.Api.Core.Abstract;

namespace Jalvavik.Api.Core.Response;

internal class ApiResponse<TResponse> : BaseApiResponse, IApiResponse<TResponse>
    where TResponse : BaseApiResponseDto
{
    protected ApiResponse(Enum errorCode, string message, TResponse response)
        : base(errorCode, message)
    {
        Response = response;
    }

    public TResponse Response { get; private set; }

    /// <summary>
    /// The payload may be null, for example on an error; the message defaults to "Success".
    /// </summary>
    public static ApiResponse<TResponse> Create(Enum errorCode, TResponse? response = null, string message = "Success")
        => new(errorCode, message, response);
}
