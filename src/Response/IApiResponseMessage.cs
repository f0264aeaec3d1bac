/*
 * Base contract; ErrorCodeStr's default body gives the enum member name.
 */
namespace Jalvavik.Api.Core.Response;

public interface IApiResponseMessage
{
    Enum ErrorCode { get; }
    string ErrorCodeStr => ErrorCode.ToString();
    string Message { get; }
}
