// Stand-in for the YAXLib package, which the registry here does not serve: writes the public
// properties of an object as XML and reads XML back into a type with settable properties.
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;
using YAXLib.Exceptions;

namespace YAXLib
{
    public class YAXSerializer(Type type)
    {
        private readonly Type _type = type;

        public string Serialize(object obj) => Write(obj, ElementName(_type)).ToString();

        public object? Deserialize(string xml) => Read(XElement.Parse(xml), _type);

        private static XElement Write(object? value, string name)
        {
            if (value == null)
                return new XElement(name);

            if (IsSimple(value.GetType()))
                return new XElement(name, Convert.ToString(value, CultureInfo.InvariantCulture));

            if (value is IEnumerable items)
                return new XElement(name, items.Cast<object?>().Select(item => Write(item, item == null ? "Item" : ElementName(item.GetType()))));

            return new XElement(name, value.GetType()
                .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(property => property.CanRead && property.GetIndexParameters().Length == 0)
                .Select(property => Write(property.GetValue(value), property.Name)));
        }

        private static object? Read(XElement element, Type type)
        {
            if (IsSimple(type))
                return element.IsEmpty ? null : TypeDescriptor.GetConverter(type).ConvertFromInvariantString(element.Value);

            var itemType = type.IsArray ? type.GetElementType() : ListItemType(type);
            if (itemType != null)
            {
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType))!;
                foreach (var child in element.Elements())
                    list.Add(Read(child, itemType));

                if (!type.IsArray)
                    return list;
                var array = Array.CreateInstance(itemType, list.Count);
                list.CopyTo(array, 0);
                return array;
            }

            var result = Activator.CreateInstance(type)!;
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite && p.GetIndexParameters().Length == 0))
            {
                var child = element.Element(property.Name) ?? throw new YAXElementMissingException(property.Name);
                property.SetValue(result, Read(child, property.PropertyType));
            }

            return result;
        }

        private static bool IsSimple(Type type)
            => type == typeof(string) || TypeDescriptor.GetConverter(type).CanConvertFrom(typeof(string));

        /// <summary>
        /// The item type of a list type that a List of it can be assigned to, else null.
        /// </summary>
        private static Type? ListItemType(Type type)
        {
            var enumerable = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                ? type
                : type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            var itemType = enumerable?.GetGenericArguments()[0];
            return itemType != null && type.IsAssignableFrom(typeof(List<>).MakeGenericType(itemType)) ? itemType : null;
        }

        /// <summary>
        /// The type's name, with "Of" and its type arguments for a generic type: ApiResponseOfItem.
        /// </summary>
        private static string ElementName(Type type)
            => type.IsGenericType
                ? type.Name[..type.Name.IndexOf('`')] + "Of" + string.Join("And", type.GetGenericArguments().Select(ElementName))
                : type.Name;
    }
}

namespace YAXLib.Exceptions
{
    public class YAXElementMissingException(string elementName)
        : Exception($"No element '{elementName}' was found in the XML.");
}
