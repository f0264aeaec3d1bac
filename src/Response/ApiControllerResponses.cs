/*
 * Builds MVC ObjectResults with a fixed HTTP status for controllers. Each status has two
 * overloads. A string message is wrapped by ApiResponseFactory into a message response with the
 * matching error code, while an object is sent as the body unchanged. FatalResponse logs a
 * supplied exception through MonitoringService before returning 500. HandleException sends every
 * exception there with a generic message, so no exception text reaches the body.
 */
using Microsoft.AspNetCore.Mvc;
using Jalvavik.Api.Core.Enums;
using Jalvavik.Api.Core.Response.Factory;
using Jalvavik.Monitoring;

namespace Jalvavik.Api.Core.Response;

public static class ApiControllerResponses
{
    public static IActionResult HandleException(Exception ex)
        // this is public to be used outside of the application if some functionality requires it
        => FatalResponse("An error occurred while processing your request.", ex);

    /// <summary>
    /// Every public helper funnels through this, with MVC formatting the data object as the body.
    /// </summary>
    private static ObjectResult StatusCode(int code, object data)
        => new(data)
        {
            StatusCode = code
        };

    public static IActionResult Response(int statusCode, object data)
        => StatusCode(statusCode, data);

    public static IActionResult OkResponse(string message)
        => StatusCode(200, ApiResponseFactory.Create(ResponseErrorCode.Success, message));

    /// <summary>
    /// A string argument binds to the string overload, because overload resolution prefers the more
    /// specific type; cast it to object to send the raw string.
    /// </summary>
    public static IActionResult OkResponse(object data)
        => StatusCode(200, data);

    public static IActionResult NotFoundResponse(string message)
        => StatusCode(404, ApiResponseFactory.Create(ResponseErrorCode.NotFound, message));

    public static IActionResult NotFoundResponse(object data)
        => StatusCode(404, data);

    public static IActionResult BadRequestResponse(string message)
        => StatusCode(400, ApiResponseFactory.Create(ResponseErrorCode.BadRequest, message));

    public static IActionResult BadRequestResponse(object data)
        => StatusCode(400, data);

    public static IActionResult UnauthorizedResponse(string message)
        => StatusCode(401, ApiResponseFactory.Create(ResponseErrorCode.Unauthorized, message));

    public static IActionResult UnauthorizedResponse(object data)
        => StatusCode(401, data);

    public static IActionResult ForbiddenResponse(string message)
        => StatusCode(403, ApiResponseFactory.Create(ResponseErrorCode.Forbidden, message));

    public static IActionResult ForbiddenResponse(object data)
        => StatusCode(403, data);

    /// <summary>
    /// Without ex nothing is logged, and only the given message is returned.
    /// </summary>
    public static IActionResult FatalResponse(string message, Exception? ex = null)
    {
        // log the exception if one was provided
        if (ex != null)
            MonitoringService.Instance.LogException(ex);

        return StatusCode(500, ApiResponseFactory.Create(ResponseErrorCode.Fatal, message));
    }
}
