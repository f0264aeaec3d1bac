using Jalvavik.Api.Core.Enums;

namespace Jalvavik.Api.Core.Exceptions;

/// <summary>
/// An exception that the API answers with its own HTTP status and error code.
/// </summary>
public abstract class BaseApiException(int statusCode, ResponseErrorCode errorCode, string message) : Exception(message)
{
    public int StatusCode { get; } = statusCode;

    public int ErrorCode { get; } = (int)errorCode;

    public string ErrorCodeStr { get; } = errorCode.ToString();
}

public class ApiBadRequestException(string message) : BaseApiException(400, ResponseErrorCode.BadRequest, message);

public class ApiFatalException(string message) : BaseApiException(500, ResponseErrorCode.Fatal, message);
