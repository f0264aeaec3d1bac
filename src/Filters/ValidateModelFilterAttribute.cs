/*
 * Stops an action before it runs when model binding or validation has failed, and answers instead
 * with a bad-request result that lists every error message. It relies on AddApi turning off the
 * framework's automatic invalid-model response.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Jalvavik.Api.Core.Enums;
using Jalvavik.Api.Core.Response;
using System.Linq;

namespace Jalvavik.Api.Core.Filters
{
    /// <summary>
    /// Filter attribute that validates the model state before the action runs.
    /// </summary>
    /// <seealso cref="ActionFilterAttribute" />
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ValidateModelFilterAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// Called before the action method is invoked.
        /// </summary>
        /// <param name="context">The <see cref="T:Microsoft.AspNetCore.Mvc.Filters.ActionExecutingContext" />.</param>
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            if (!context.ModelState.IsValid)
            {
                // Messages from all fields are flattened into one list and the field names are
                // dropped, so two fields with one error each give two plain messages.
                var errorMessages = context.ModelState.Values
                    .SelectMany(v => v.Errors)
                    .Select(e => e.ErrorMessage)
                    .ToList();
                var errorResponse = new ApiValidationResponseResult
                {
                    ErrorCodeInt = (int)ResponseErrorCode.BadRequest,
                    ErrorCodeStr = "BadRequest",
                    Message = "Wrong args!",
                    Errors = errorMessages,
                };

                // Setting Result short-circuits the pipeline, so the action never runs.
                context.Result = ApiControllerResponses.BadRequestResponse(errorResponse);
            }

            base.OnActionExecuting(context);
        }
    }
}
