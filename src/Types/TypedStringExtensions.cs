/*
 * Gives a shorthand for TypedString<T>.Init that returns the cached instance.
 */
namespace Jalvavik.Api.Core.Types;

public static class TypedStringExtensions
{
    public static T AsTyped<T>(this string value) where T : TypedString<T>, new()
    {
        return TypedString<T>.Init(value);
    }
}
