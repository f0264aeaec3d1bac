/*
 * Creates an instance through the public constructor with the fewest parameters, giving each
 * parameter a default: a zero-initialized value for value types and null for reference types.
 */
using System;
using System.Linq;

namespace Jalvavik.Api.Core.Tools
{
    public static class ActivatorTools
    {
        public static TClass CreateInstanceWithDefaultParams<TClass>()
        {
            var constructor = typeof(TClass)
                .GetConstructors()
                .OrderBy(c => c.GetParameters().Length)
                .FirstOrDefault();

            if (constructor == null)
            {
                throw new InvalidOperationException("No constructors found for the type.");
            }

            // For example, a constructor taking (int, string) is invoked with (0, null).
            var parameters = constructor.GetParameters()
                .Select(p => p.ParameterType.IsValueType
                ? Activator.CreateInstance(p.ParameterType) 
                : null)
                .ToArray();

            return (TClass)constructor.Invoke(parameters);
        }
    }
}
