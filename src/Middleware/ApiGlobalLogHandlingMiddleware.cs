/*
 * Wraps the rest of the pipeline for every request. It takes the correlation, session and IP
 * headers, sets the translation language, and pushes these values as trace and log tags for the
 * duration of the call. It echoes both correlation ids on the response. When logging is enabled
 * for the matched controller action, it swaps the response body for a memory buffer so both bodies
 * can be read, logged and then passed on. Any exception from later middleware becomes an API error
 * response instead of propagating.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.Extensions.Primitives;
using Jalvavik.Api.Core.Enums;
using Jalvavik.Api.Core.Environment;
using Jalvavik.Api.Core.Exceptions;
using Jalvavik.Api.Core.Filters;
using Jalvavik.Api.Core.Response;
using Jalvavik.Api.Core.Response.Factory;
using Jalvavik.Api.Core.Extensions;
using Jalvavik.Monitoring;
using Jalvavik.Monitoring.Abstract;
using Jalvavik.Monitoring.Extensions;
using Jalvavik.Localization;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace Jalvavik.Api.Core.Middleware;

public class ApiGlobalLogHandlingMiddleware(RequestDelegate next, IMonitoringService<ApiGlobalLogHandlingMiddleware> monitoring)
{
    private readonly RequestDelegate _next = next;
    private readonly IMonitoringService<ApiGlobalLogHandlingMiddleware> _monitoring = monitoring;

    public async Task InvokeAsync(HttpContext context)
    {
        // The same ids are reused for the response headers below, so caller and server logs share
        // them.
        var correlationId = context.GetOrGenerateId("x-correlation-id");
        var sessionCorrelationId = context.GetOrGenerateId("x-session-correlation-id");
        var language = context.GetHeaderValueDef("x-language", "en");
        var ipAddress = context.GetHeaderValueDef("X-Real-IP", string.Empty);
        var clientIpAddress = context.GetHeaderValueDef("X-NextJsClient-IP", string.Empty);
        (string, object)[] tags =
        [
            ("x-correlation-id", correlationId),
            ("x-session-correlation-id", sessionCorrelationId),
            ("X-Real-IP", ipAddress),
            ("X-NextJsClient-IP", clientIpAddress)
        ];

        // This is set before the pipeline runs, so Translate in HandleExceptionAsync uses the
        // caller's language. The default is "en".
        TranslatorLanguageContext.Current = language;

        // OnStarting fires just before headers are sent, so the ids are added whether the response
        // comes from the action or from HandleExceptionAsync.
        context.Response.OnStarting(() =>
        {
            context.Response.Headers.Append("x-correlation-id", correlationId);
            context.Response.Headers.Append("x-session-correlation-id", sessionCorrelationId);
            return Task.CompletedTask;
        });

        MonitoringService.Instance.AddTraceTags(tags);
        // The using scope covers the whole downstream call, so every log written during the
        // request carries these tags.
        using (MonitoringLogContext.PushProperties(tags))
        {
            if (ShouldLog(context, out var actionDescriptor))
            {
                // The action writes into the buffer. After output logging the buffer is rewound,
                // copied to the real stream, and the original stream is restored.
                // ProcessRequestAsync catches exceptions, so this copy-back still runs when the
                // action throws.
                var originalResponseBodyStream = context.Response.Body;
                using var responseBodyStream = new MemoryStream();
                context.Response.Body = responseBodyStream;

                await LogResquestInputAsync(context, actionDescriptor);
                await ProcessRequestAsync(context);
                await LogResquestOutputAsync(context, actionDescriptor);

                responseBodyStream.Seek(0, SeekOrigin.Begin);
                await responseBodyStream.CopyToAsync(originalResponseBodyStream);
                context.Response.Body = originalResponseBodyStream;
            }
            else
            {
                await ProcessRequestAsync(context);
            }
        }

    }

    /// <summary>
    /// This is true only when the global flag is on, the endpoint is an MVC controller action, and
    /// either the controller (including inherited attributes) or the action carries
    /// LogRequestInputOutputFilterAttribute. NotNullWhen lets callers use actionDescriptor without
    /// a null check after a true result.
    /// </summary>
    private bool ShouldLog(HttpContext context, [NotNullWhen(true)] out ControllerActionDescriptor? actionDescriptor)
    {
        actionDescriptor = null;
        if (!CoreApiSettings.DoLogRequestInputOutput) return false;
        var endpoint = context.GetEndpoint();
        if (endpoint is null) return false;

        actionDescriptor = endpoint.Metadata.GetMetadata<ControllerActionDescriptor>();
        if (actionDescriptor is null) return false;

        return actionDescriptor.ControllerTypeInfo.GetCustomAttributes(typeof(LogRequestInputOutputFilterAttribute), true).Any()
            || actionDescriptor.MethodInfo.GetCustomAttributes(typeof(LogRequestInputOutputFilterAttribute), true).Any();
    }

    private async Task LogResquestInputAsync(HttpContext context, ControllerActionDescriptor actionDescriptor)
    {
        if (context.Request.Body.CanRead)
        {
            // EnableBuffering makes the body seekable. Together with the final Seek(0), this lets
            // model binding read it again from the start.
            context.Request.EnableBuffering();
            context.Request.Body.Seek(0, SeekOrigin.Begin);
            // The last argument keeps the request stream open when the reader is disposed; -1
            // selects the default buffer size.
            using var reader = new StreamReader(context.Request.Body, Encoding.UTF8, true, -1, true);
            var body = await reader.ReadToEndAsync();
            _monitoring.AddTraceEvent("Request Body", ("body", body));
            if (CoreApiSettings.AddLogRequestInputOutputAsLogs)
            {
                var bodyAttributes = body.GetObjectLogAttributes();
                List<(string, object)> attributes = [
                        ("req.path", context.Request.Path),
                        ("req.action", actionDescriptor.ActionName),
                        ("req.body", body),
                    ];
                // Each pair returned for the body is prefixed. For example, a key "id" becomes the
                // attribute "req.body.id".
                attributes.AddRange(bodyAttributes.Select(pair => ("req.body." + pair.Key, pair.Value)));
                _monitoring.LogInformation(attributes.ToArray(), "Request {ActionName} started with Body", actionDescriptor.ActionName);
            }
            context.Request.Body.Seek(0, SeekOrigin.Begin);
        }
    }

    private async Task LogResquestOutputAsync(HttpContext context, ControllerActionDescriptor actionDescriptor)
    {

        MonitoringLogLevel apiLogLevel = MonitoringLogLevel.Error;
        // Only 200–226 log at Information; anything else logs at Error. For example, 201 gives
        // Information, while 302 or 404 give Error.
        if (context.Response.StatusCode <= StatusCodes.Status226IMUsed && context.Response.StatusCode >= StatusCodes.Status200OK)
        {
            apiLogLevel = MonitoringLogLevel.Information;
        }

        string contentType = context.Response.ContentType ?? string.Empty;
        // Textual bodies are matched loosely. For example, "application/json; charset=utf-8" and
        // "application/problem+xml" are read, while "image/png" is not.
        if (contentType.IsValidStr() && (
                contentType.StartsWith("text/") ||
                contentType.Contains("json") ||
                contentType.Contains("xml")))
            {
                // Response.Body is the memory buffer here, so rewinding and reading it is
                // possible. Rewinding again afterwards leaves it ready for the copy in
                // InvokeAsync.
                context.Response.Body.Seek(0, SeekOrigin.Begin);
                var responseBody = await new StreamReader(context.Response.Body).ReadToEndAsync();
                _monitoring.AddTraceEvent("Response Body", ("body", responseBody), ("contentType", contentType));

                if (CoreApiSettings.AddLogRequestInputOutputAsLogs)
                {
                    var bodyAttributes = responseBody.GetObjectLogAttributes();
                    List<(string, object)> attributes = [
                        ("req.path", context.Request.Path),
                        ("req.action", actionDescriptor.ActionName),
                        ("res.contentType", contentType),
                        ("res.statusCode", context.Response.StatusCode),
                        ("res.body", responseBody),
                    ];
                    attributes.AddRange(bodyAttributes.Select(pair => ("res.body." + pair.Key, pair.Value)));
                    _monitoring.Log(apiLogLevel, attributes.ToArray(), "Request {ActionName} ended with Body", actionDescriptor.ActionName);
                }
                context.Response.Body.Seek(0, SeekOrigin.Begin);
            }
            else
            {
                // For non-text content only the length is recorded; it is available because the
                // buffer is a MemoryStream.
                _monitoring.AddTraceEvent("Response Body", ("contentType", contentType));
                if (CoreApiSettings.AddLogRequestInputOutputAsLogs)
                {
                    (string, object)[] attributes = [
                        ("req.path", context.Request.Path),
                        ("req.action", actionDescriptor.ActionName),
                        ("res.contentType", contentType),
                        ("res.body", $"birany response of length {context.Response.Body.Length}"),
                        ("res.statusCode", context.Response.StatusCode),
                    ];
                    _monitoring.Log(apiLogLevel, attributes, "Request {ActionName} ended with Body", actionDescriptor.ActionName);

                }
            }
    }

    /// <summary>
    /// All downstream exceptions stop here, so the response is always written through
    /// HandleExceptionAsync rather than by the host.
    /// </summary>
    private async Task ProcessRequestAsync(HttpContext context)
    {
        try
        {
            await _next(context);
        }
        catch (Exception ex)
        {
            await HandleExceptionAsync(context, ex);
        }
    }

    private async Task HandleExceptionAsync(HttpContext context, Exception exception)
    {
        // API exceptions are expected failures. They are not logged, and their own status code,
        // error codes and message are returned.
        if (exception is BaseApiException apiException)
        {
            await context.SetResponseAsync(apiException.StatusCode, new ApiResponseMessageResult
            {
                ErrorCodeInt = apiException.ErrorCode,
                ErrorCodeStr = apiException.ErrorCodeStr,
                Message = apiException.Message,
            });
        }
        else
        {
            _monitoring.LogException(exception);
            // Full exception text, including the stack trace, is returned only when
            // DoExposeException is on; otherwise the translated generic message is used.
            string errorMessage = CoreApiSettings.DoExposeException ? exception.ToString() : "ApiGlobalLogHandlingMiddleware.FatalError".Translate();
            await context.SetResponseAsync(StatusCodes.Status500InternalServerError, ApiResponseFactory.Create(ResponseErrorCode.Fatal, errorMessage));
        }
    }
}
