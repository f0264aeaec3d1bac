/*
 * Turns an exception thrown while an action runs into an API response. Exceptions derived from
 * BaseApiException become a response carrying their status code, numeric and string error codes
 * and message, and ApiFatalException is also logged through MonitoringService. Any other exception
 * becomes a fatal response whose text is the full exception only when
 * CoreApiSettings.DoExposeException is set, and a generic sentence otherwise.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Primitives;
using Jalvavik.Api.Core.Exceptions;
using Jalvavik.Api.Core.Response;
using Jalvavik.Monitoring;
using Jalvavik.Api.Core.Environment;
using System;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Security.Authentication;

namespace Jalvavik.Api.Core.Filters
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public class ErrorHandlingFilterAttribute : ExceptionFilterAttribute
    {
        public override void OnException(ExceptionContext context)
        {

            if (context.Exception is BaseApiException apiException)
            {
                context.Result = ApiControllerResponses.Response(apiException.StatusCode, new ApiResponseMessageResult()
                {
                    ErrorCodeInt = apiException.ErrorCode,
                    ErrorCodeStr = apiException.ErrorCodeStr,
                    Message = apiException.Message,
                });

                if (context.Exception is ApiFatalException)
                {
                    MonitoringService.Instance.LogException(context.Exception);
                }

            }
            else
            {
                string msg = CoreApiSettings.DoExposeException ? context.Exception.ToString() : "An error occurred while processing your request.";
                context.Result = ApiControllerResponses.FatalResponse(msg, context.Exception);
            }

            // Marking the exception handled stops it from propagating further, so the Result set
            // above is what the client receives.
            context.ExceptionHandled = true;
        }
    }
}
