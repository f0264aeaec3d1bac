using System.Text.Json;
using System.Text.Json.Serialization;

namespace Jalvavik.Api.Core.Json
{
    /// <summary>
    /// Writes the EnumMember value when one is present and the member name otherwise. Reading
    /// accepts both forms, matched case-sensitively.
    /// </summary>
    public class JsonStringEnumConverter<TEnum> : JsonConverter<TEnum> where TEnum : struct, Enum
    {
        private readonly Dictionary<TEnum, string> _enumToString = [];
        private readonly Dictionary<string, TEnum> _stringToEnum = [];

        public JsonStringEnumConverter()
        {
            var type = typeof(TEnum);
            foreach (var enumValue in Enum.GetValues<TEnum>())
            {
                // Only the first EnumMember attribute on the member is used.
                var enumMemberAttribute = type.GetMember(enumValue.ToString())[0].GetCustomAttributes(typeof(System.Runtime.Serialization.EnumMemberAttribute), false)
                    .Cast<System.Runtime.Serialization.EnumMemberAttribute>()
                    .FirstOrDefault();
                // TryAdd: aliased values repeat a name, and a member string may equal its own name.
                _stringToEnum.TryAdd(enumValue.ToString(), enumValue);
                if (enumMemberAttribute?.Value != null) //Enum has a attribute, take the string
                {
                    _enumToString.TryAdd(enumValue, enumMemberAttribute.Value);
                    _stringToEnum.TryAdd(enumMemberAttribute.Value, enumValue);
                }
                else //Enum does not have attribute, take the enum name string
                {
                    _enumToString.TryAdd(enumValue, enumValue.ToString());
                }
            }
        }

        /// <summary>
        /// A JSON null or an unknown string gives default(TEnum) instead of throwing. A mismatch in
        /// case counts as unknown.
        /// </summary>
        public override TEnum Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            var str = reader.GetString();
            return str != null && _stringToEnum.TryGetValue(str, out var enumVal) ? enumVal : default(TEnum);
        }

        public override void Write(Utf8JsonWriter writer, TEnum value, JsonSerializerOptions options)
        {
            // An undefined value, such as combined flags, is written as its own ToString().
            writer.WriteStringValue(_enumToString.TryGetValue(value, out var str) ? str : value.ToString());
        }
    }
}
