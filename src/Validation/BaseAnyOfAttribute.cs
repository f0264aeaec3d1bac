/*
 * Checks a value against a fixed list using object.Equals, so types must match: 1 does not equal
 * "1", and string matching is case-sensitive. Null, or an empty list, always passes. When
 * separated values are allowed, a comma-containing string passes only if every part is listed.
 * Parts are not trimmed, so "a, b" fails on " b".
 */
using System.ComponentModel.DataAnnotations;

namespace Jalvavik.Api.Core.Validation
{

    public abstract class BaseAnyOfAttribute : ValidationAttribute
    {
        private readonly bool _allowSeparatedValues;

        protected BaseAnyOfAttribute(bool allowSeparatedValues, params object[] allowedValues)
        {
            _allowSeparatedValues = allowSeparatedValues;
            AllowedValues = allowedValues;
        }

        public object[] AllowedValues { get; }

        public override bool IsValid(object? value)
        {
            if (value == null || AllowedValues == null || AllowedValues.Length == 0) return true;
            if (_allowSeparatedValues)
            {
                if (value is string s)
                {
                    if (s.Contains(','))
                    {
                        foreach (string splitVal in s.Split(','))
                        {
                            if (!AllowedValues.Contains(splitVal)) return false;
                        }
                        return true;
                    }
                }
            }
            return AllowedValues.Contains(value);
        }

        public override string FormatErrorMessage(string name)
        {
            return $"{name} must be one of the following values: {string.Join(", ", AllowedValues)}";
        }
    }
}
