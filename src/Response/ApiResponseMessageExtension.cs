/*
 * Turns a response object into an MVC result whose HTTP status follows its error code. The
 * response itself is sent as the body.
 */
using Microsoft.AspNetCore.Mvc;

namespace Jalvavik.Api.Core.Response;

public static class ApiResponseMessageExtension
{
    /// <summary>
    /// The constant patterns match only boxed ResponseErrorCode values. A code from another enum
    /// type, even one named Success, falls to 500.
    /// </summary>
    public static IActionResult AsActionResult(this IApiResponseMessage response)
        => response.ErrorCode switch
        {
            Enums.ResponseErrorCode.Success => ApiControllerResponses.OkResponse(response),
            Enums.ResponseErrorCode.NotFound => ApiControllerResponses.NotFoundResponse(response),
            Enums.ResponseErrorCode.Forbidden => ApiControllerResponses.ForbiddenResponse(response),
            Enums.ResponseErrorCode.Unauthorized => ApiControllerResponses.UnauthorizedResponse(response),
            Enums.ResponseErrorCode.BadRequest => ApiControllerResponses.BadRequestResponse(response),
            // any unknown enum gets treated as an error response
            _ => ApiControllerResponses.Response(500, response)
        };
}
