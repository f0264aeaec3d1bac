/*
 * Provides string-backed value types whose instances are interned per subclass in a shared cache
 * with case-insensitive keys. Because the first spelling wins, Init("ABC") followed by Init("abc")
 * returns the same object, and its Value is "ABC".
 */
using System.Collections.Concurrent;

namespace Jalvavik.Api.Core.Types;

public abstract class TypedString
{
    private static readonly ConcurrentDictionary<Type, ConcurrentDictionary<string, TypedString>> Cache = new();

    public string Value { get; private set; } = string.Empty;

    protected TypedString() : base() { }

    protected static T InitFromString<T>(string value) where T : TypedString, new()
    {
        // The outer cache is keyed by the concrete type, so equal strings in different subclasses
        // stay distinct instances.
        return (T)Cache.GetOrAdd(typeof(T), (_) => new ConcurrentDictionary<string, TypedString>(StringComparer.OrdinalIgnoreCase))
            .GetOrAdd(value, (v) => new T() { Value = v });
    }

    public override string ToString()
    {
        return Value;
    }

    /// <summary>
    /// Equality requires the same runtime type and a case-insensitive match on Value. This agrees
    /// with the cache comparer and with GetHashCode.
    /// </summary>
    public override bool Equals(object? obj)
    {
        return obj is TypedString otherString &&
            GetType() == otherString.GetType() &&
            string.Equals(Value, otherString.Value, StringComparison.OrdinalIgnoreCase);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(GetType(), StringComparer.OrdinalIgnoreCase.GetHashCode(Value));
    }

    public static bool operator ==(TypedString? left, TypedString? right)
    {
        // This calls object.Equals, which handles null on either side before using the override
        // above.
        return Equals(left, right);
    }

    public static bool operator !=(TypedString? left, TypedString? right) => !(left == right);

    public static implicit operator String(TypedString value)
    {
        return value.Value;
    }
}

public abstract class TypedString<T> : TypedString where T : TypedString<T>, new()
{
    /// <summary>
    /// Creates a new instance of the typed string or returns a cached one
    /// </summary>
    public static T Init(string value) => InitFromString<T>(value);

    protected TypedString() : base() { }
}
