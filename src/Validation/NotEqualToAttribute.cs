using System;
using System.ComponentModel.DataAnnotations;

namespace Jalvavik.Api.Core.Validation
{
    /// <summary>
    /// Does declarative validation between two properties to see if they are not equal, this is done on the given pair always
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class NotEqualToAttribute(string otherField) : ValidationAttribute
    {
        private readonly string _otherField = otherField;

        protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
        {
            // Returning null means success. A null value is never compared.
            if (value == null) return null;

            var otherProperty = validationContext.ObjectType.GetProperty(_otherField);
            if (otherProperty == null)
            {
                // A misnamed property throws instead of failing validation.
                throw new InvalidOperationException($"Could not retrieve value for field: {_otherField}");
            }

            // A null other value differs from this non-null value, so the pair is valid.
            var otherPropertyValue = otherProperty.GetValue(validationContext.ObjectInstance, null);

            // The runtime type's Equals decides, so an int and a long holding the same number
            // count as different.
            if (value.Equals(otherPropertyValue))
            {
                var currentField = validationContext.MemberName;
                return new ValidationResult($"The two fields {currentField} and {_otherField} must be different.");

            }
            return null;
        }
    }
}
