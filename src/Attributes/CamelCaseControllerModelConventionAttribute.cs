using Microsoft.AspNetCore.Mvc.ApplicationModels;
using Jalvavik.Api.Core.Extensions;

namespace Jalvavik.Api.Core.Attributes
{
    /// <summary>
    /// Camels the case controller model convention attribute.
    /// </summary>
    /// <seealso cref="System.Attribute" />
    /// <seealso cref="Microsoft.AspNetCore.Mvc.ApplicationModels.IControllerModelConvention" />
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class CamelCaseControllerModelConventionAttribute : Attribute, IControllerModelConvention
    {
        /// <summary>
        /// Called to apply the convention to the <see cref="T:Microsoft.AspNetCore.Mvc.ApplicationModels.ControllerModel" />.
        /// </summary>
        /// <param name="controller">The <see cref="T:Microsoft.AspNetCore.Mvc.ApplicationModels.ControllerModel" />.</param>
        public void Apply(ControllerModel controller)
        {
            if (controller == null)
            {
                throw new ArgumentNullException(nameof(controller));
            }

            var controllerName = controller.ControllerName;
            // The original name is kept in controllerName so both assignments convert the same
            // source value.
            controller.ControllerName = controllerName.ToCamelCase();
            // The route token [controller] reads from RouteValues, so this makes routes
            // camel-cased, for example OrderItems gives api/v1/orderItems.
            controller.RouteValues["controller"] = controllerName.ToCamelCase();
        }
    }
}
