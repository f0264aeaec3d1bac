using Jalvavik.Api.Core.Extensions;
using System.ComponentModel.DataAnnotations;

namespace Jalvavik.Api.Core.Validation
{
    /// <summary>
    /// This attribute does declarative validation that the property holds a valid UUID
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = false)]
    public sealed class UuidAttribute : ValidationAttribute
    {
        public override bool IsValid(object? value)
        {
            // Null passes, so pair with Required when the value must be present.
            if (value == null)
            {
                return true;
            }
            return value.ToString().IsValidUUID();
        }
    }
}
