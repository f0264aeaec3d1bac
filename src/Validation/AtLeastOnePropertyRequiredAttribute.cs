/*
 * Validates a whole object by checking the named properties in order. It succeeds at the first one
 * whose value is neither null nor "". For example, with ("A","B"), A = "" and B = 0, validation
 * succeeds at B. An unknown name fails at once, but only if it is reached before a set property.
 * An empty list throws when validation runs, not when the attribute is built.
 */
namespace Jalvavik.Api.Core.Validation
{
    using System;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// This attribute does declarative validation on the class: at least one of the given properties should be set
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class AtLeastOnePropertyRequiredAttribute(params string[] properties) : ValidationAttribute
    {
        private readonly string[] _properties = properties;

        protected override ValidationResult IsValid(object? value, ValidationContext validationContext)
        {
            if (_properties == null || _properties.Length == 0)
            {
                throw new ArgumentException("At least one property name must be provided");
            }

            foreach (var property in _properties)
            {
                var propertyInfo = validationContext.ObjectType.GetProperty(property);
                if (propertyInfo == null)
                {
                    return new ValidationResult($"Property with the name {property} not found");
                }

                var propertyValue = propertyInfo.GetValue(validationContext.ObjectInstance, null);
                // Only null and the empty string count as unset, so " " or 0 count as set.
                if (propertyValue is not (null or ""))
                {
                    return ValidationResult.Success;
                }
            }

            return new ValidationResult("At least one of the properties must be set and non-empty.");
        }
    }
}
