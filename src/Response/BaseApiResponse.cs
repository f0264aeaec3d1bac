/*
 * Shared state of every concrete response: the error code and message, set once in the
 * constructor.
 */
namespace Jalvavik.Api.Core.Response;

internal abstract class BaseApiResponse
{
    protected BaseApiResponse(Enum errorCode, string message)
    {
        ErrorCode = errorCode;
        Message = message;
    }

    public Enum ErrorCode { get; private set; }
    /// <summary>
    /// Gives the member name, for example "NotFound".
    /// </summary>
    public string ErrorCodeStr => ErrorCode.ToString();
    public string Message { get; private set; }
}
