/*
 * Accepts a value whose string form passes IsValidPhoneNumber. The error message describes the
 * expected local format.
 */
using Jalvavik.Api.Core.Extensions;
using System.ComponentModel.DataAnnotations;

namespace Jalvavik.Api.Core.Validation
{
    /// <summary>
    /// This attribute does declarative validation that the property holds a local phone number
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = false)]
    public sealed class PhoneNumberAttribute : ValidationAttribute
    {
        public override bool IsValid(object? value)
        {
            if (value == null)
            {
                // Null passes, so pairing this attribute with a required rule is what makes the
                // field mandatory.
                return true;
            }

            return value.ToString().IsValidPhoneNumber();
        }

        public override string FormatErrorMessage(string name)
        {
            return $"{name} must be of the local phone number format: (07-06-05)XXXXXXXX";
        }
    }
}
