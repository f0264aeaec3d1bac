/*
 * Response that carries only an error code and message, built through Create because its
 * constructor is protected.
 */
namespace Jalvavik.Api.Core.Response;

internal class ApiResponseMessage : BaseApiResponse, IApiResponseMessage
{
    protected ApiResponseMessage(Enum errorCode, string message)
        : base(errorCode, message) { }

    public static ApiResponseMessage Create(Enum errorCode, string message)
        => new(errorCode, message);
}
