/*
 * Accepts a value that is either in the allowed list (compared with object.Equals) or whose string
 * form passes IsValidUUID. Null passes. An empty list accepts any value without checking for a
 * UUID.
 */
using Jalvavik.Api.Core.Extensions;
using System.ComponentModel.DataAnnotations;

namespace Jalvavik.Api.Core.Validation
{

    public abstract class BaseUUIDOrAnyOfAttribute : ValidationAttribute
    {
        protected BaseUUIDOrAnyOfAttribute(params object[] allowedValues)
        {
            AllowedValues = allowedValues;
        }

        public object[] AllowedValues { get; }

        public override bool IsValid(object? value)
        {
            if (value == null || AllowedValues == null || AllowedValues.Length == 0) return true;
            return AllowedValues.Contains(value) || value.ToString().IsValidUUID();
        }

        public override string FormatErrorMessage(string name)
        {
            return $"{name} must be one of the following values: {string.Join(", ", AllowedValues)} or a valid UUID";
        }
    }
}
