using System.Text.Json;
using System.Text.Json.Serialization;

namespace Jalvavik.Api.Core.Types;

public class TypedStringJsonConverter<T> : JsonConverter<T>
    where T : TypedString<T>, new()
{
    /// <summary>
    /// Reader, can be used for model biding
    /// </summary>
    public override T? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // GetString throws for tokens that are not strings. A JSON null yields null.
        string? value = reader.GetString();
        if (value is null) return default(T);
        return value.AsTyped<T>();
    }

    /// <summary>
    /// Writer, can be used for model biding
    /// </summary>
    public override void Write(Utf8JsonWriter writer, T? value, JsonSerializerOptions options)
    {
        // A null value is written as a JSON null.
        writer.WriteStringValue(value?.ToString());
    }
}
