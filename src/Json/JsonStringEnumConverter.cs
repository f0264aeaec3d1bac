using System.Text.Json;
using System.Text.Json.Serialization;

namespace Jalvavik.Api.Core.Json
{
    public class JsonStringEnumConverter<TEnum> : JsonConverter<TEnum> where TEnum : struct, Enum
    {
        private readonly Dictionary<TEnum, string> _enumToString = [];
        private readonly Dictionary<string, TEnum> _stringToEnum = [];

        public JsonStringEnumConverter()
        {
            var type = typeof(TEnum);
            foreach (var enumValue in Enum.GetValues<TEnum>())
            {
                var enumMemberAttribute = type.GetMember(enumValue.ToString())[0].GetCustomAttributes(typeof(System.Runtime.Serialization.EnumMemberAttribute), false)
                    .Cast<System.Runtime.Serialization.EnumMemberAttribute>()
                    .FirstOrDefault();
                _stringToEnum.Add(enumValue.ToString(), enumValue);
                if (enumMemberAttribute?.Value != null) //Enum has a attribute, take the string
                {
                    _enumToString.Add(enumValue, enumMemberAttribute.Value);
                    _stringToEnum.Add(enumMemberAttribute.Value, enumValue);
                }
                else //Enum does not have attribute, take the enum name string
                {
                    _enumToString.Add(enumValue, enumValue.ToString());
                }
            }
        }

        public override TEnum Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            var str = reader.GetString();
            return str != null && _stringToEnum.TryGetValue(str, out var enumVal) ? enumVal : default(TEnum);
        }

        public override void Write(Utf8JsonWriter writer, TEnum value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(_enumToString[value]);
        }
    }
}
