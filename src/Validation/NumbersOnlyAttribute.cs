/*
 * Accepts a value whose string form passes IsDigitsOnlyDecimal. Unlike the UUID and phone
 * attributes, it rejects null.
 */
using Jalvavik.Api.Core.Extensions;
using System.ComponentModel.DataAnnotations;

namespace Jalvavik.Api.Core.Validation
{
    /// <summary>
    /// This attribute does declarative validation that the property holds a number
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = false)]
    public sealed class NumbersOnlyAttribute : ValidationAttribute
    {
        public override bool IsValid(object? value)
        {
            if (value == null)
            {
                // A missing value is invalid, so this attribute also acts as required.
                return false;
            }
            return value.ToString().IsDigitsOnlyDecimal(out _);
        }

        public override string FormatErrorMessage(string name)
        {
            return $"{name} must be of type number 123; 123.1; 123,45";
        }
    }
}
