/*
 * Runs the rest of the pipeline inside a try/catch and turns any exception it throws into an error
 * response, and can also trace request and response bodies. When tracing applies, the response
 * body is swapped for a memory buffer before the next delegate runs. The request body is then read
 * and rewound, the pipeline runs, and the buffer is read for tracing before being copied to the
 * real stream. Exceptions are caught inside that wrapped call, so error responses are buffered and
 * traced too.
 */
namespace Jalvavik.Api.Core.Middleware;

using Jalvavik.Monitoring.Abstract;
using Environment;
using Enums;
using Exceptions;
using Extensions;
using Filters;
using Response;
using Response.Factory;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.Controllers;
using System.Reflection;
using System.Text;

public class ApiGlobalErrorHandlingMiddleware(RequestDelegate next, IMonitoringService<ApiGlobalErrorHandlingMiddleware> logger)
{
    private readonly RequestDelegate _next = next;
    private readonly IMonitoringService<ApiGlobalErrorHandlingMiddleware> _logger = logger;

    public async Task InvokeAsync(HttpContext context)
    {
        // Buffering is set up only when ShouldLog agrees; otherwise the pipeline writes straight
        // to the client stream.
        if (ShouldLog(context))
        {
            var originalResponseBodyStream = context.Response.Body;

            using var responseBodyStream = new MemoryStream();
            context.Response.Body = responseBodyStream;

            await LogResquestInputAsync(context);

            await ProcessRequestAsync(context);

            await LogResquestOutputAsync(context);

            // The pipeline's writes, and the non-text branch of output logging, leave the position
            // at the end, so without this rewind nothing would be copied to the client.
            responseBodyStream.Seek(0, SeekOrigin.Begin);
            await responseBodyStream.CopyToAsync(originalResponseBodyStream);
            // Restored so that middleware further out writes to the real stream again, not to the
            // disposed buffer.
            context.Response.Body = originalResponseBodyStream;
        }
        else
        {
            await ProcessRequestAsync(context);
        }
    }

    /// <summary>
    /// Logging happens only if settings enable it and the routed endpoint is a controller action.
    /// Either the controller class or the action method must carry
    /// LogRequestInputOutputFilterAttribute, and inherited attributes count. Unrouted requests and
    /// non-controller endpoints give false.
    /// </summary>
    private bool ShouldLog(HttpContext context)
    {
        if (!CoreApiSettings.DoLogRequestInputOutput)
            return false;
            
        var endpoint = context.GetEndpoint();
        if (endpoint == null)
            return false;
            
        var controllerActionDescriptor = endpoint.Metadata.GetMetadata<ControllerActionDescriptor>();
        if (controllerActionDescriptor == null)
            return false;
            
        return controllerActionDescriptor.ControllerTypeInfo.GetCustomAttributes(typeof(LogRequestInputOutputFilterAttribute), true).Any() || 
               controllerActionDescriptor.MethodInfo.GetCustomAttributes(typeof(LogRequestInputOutputFilterAttribute), true).Any();
    }

    private async Task LogResquestInputAsync(HttpContext context)
    {
        if (context.Request.Body.CanRead)
        {
            // Buffering lets the body be read here and read again later by the action. leaveOpen
            // keeps the reader from disposing the request stream, and resetting Position to 0 lets
            // the action start from the beginning.
            context.Request.EnableBuffering();

            using var reader = new StreamReader(context.Request.Body, Encoding.UTF8, detectEncodingFromByteOrderMarks: true, bufferSize: -1, leaveOpen: true);
            var requestBody = await reader.ReadToEndAsync();
            _logger.AddTraceEvent("Request Body", ("body", requestBody));

            context.Request.Body.Position = 0;
        }
    }

    private async Task LogResquestOutputAsync(HttpContext context)
    {
        var contentType = context.Response.ContentType;

        if (!string.IsNullOrEmpty(contentType) && (contentType.StartsWith("text/") || contentType.Contains("json") || contentType.Contains("xml")))
        {
            context.Response.Body.Seek(0, SeekOrigin.Begin);
            var responseBody = await new StreamReader(context.Response.Body).ReadToEndAsync();
            _logger.AddTraceEvent("Response Body", ("body", responseBody), ("contentType", contentType));

            context.Response.Body.Seek(0, SeekOrigin.Begin);
        }
        else
        {
            _logger.AddTraceEvent("Response Body", ("contentType", contentType));
        }

    }

    private async Task ProcessRequestAsync(HttpContext context)
    {
        try
        {
            await _next(context);
        }
        catch (Exception exception)
        {
            await HandleExceptionAsync(context, exception);
        }
    }

    private async Task HandleExceptionAsync(HttpContext context, Exception exception)
    {
        // Logging
        _logger.LogException(exception);

        // API exceptions supply their own status code, numeric and string error codes, and
        // message, which are passed to the client.
        if (exception is BaseApiException apiException)
        {
            var apiResponseResult = new ApiResponseMessageResult()
            {
                ErrorCodeInt = apiException.ErrorCode,
                ErrorCodeStr = apiException.ErrorCodeStr,
                Message = apiException.Message
            };

            await context.SetResponseAsync(apiException.StatusCode, apiResponseResult);
        }
        else
        {
            // Any other exception gives 500. The full exception text, stack trace included, is
            // sent only when DoExposeException is on.
            var message = CoreApiSettings.DoExposeException ? exception.ToString() : "An error occurred while processing your request.";
            await context.SetResponseAsync(StatusCodes.Status500InternalServerError, ApiResponseFactory.Create(ResponseErrorCode.Fatal, message));
        }
    }
}
