/*
 * Tests TypedString, a string wrapper whose values compare without regard to case within one
 * wrapper type, along with the JSON converters for typed strings and for enums with EnumMember
 * names.
 */
using System.Runtime.Serialization;
using System.Text.Json;
using Jalvavik.Api.Core.Json;
using Jalvavik.Api.Core.Types;

namespace Jalvavik.Api.Core.Tests;

public class TypesTests
{
    public sealed class Color : TypedString<Color>;

    public sealed class Size : TypedString<Size>;

    public enum Shade
    {
        [EnumMember(Value = "Dark")]
        Dark,
        [EnumMember(Value = "light-grey")]
        LightGrey,
    }

    private sealed record Paint(Color Color, Shade Shade);

    [Fact]
    public void TypedStringsAreEqualIgnoringCaseWithinOneType()
    {
        var red = "Red".AsTyped<Color>();

        // Init with another casing returns the same instance, so the first casing is the one that
        // is kept.
        Assert.Same(red, Color.Init("RED"));
        Assert.True(red == "red".AsTyped<Color>());
        Assert.Equal(red.GetHashCode(), "rED".AsTyped<Color>().GetHashCode());
        // Equal text in another TypedString type is not equal.
        Assert.False(red.Equals("red".AsTyped<Size>()));
        Assert.True(red != "blue".AsTyped<Color>());
        // The cast gives back the casing first given, "Red".
        Assert.Equal("Red", (string)red);
    }

    [Fact]
    public void ConvertersWriteAndReadTypedStringsAndEnumMembers()
    {
        var options = new JsonSerializerOptions
        {
            Converters = { new TypedStringJsonConverter<Color>(), new JsonStringEnumConverter<Shade>() },
        };

        var json = JsonSerializer.Serialize(new Paint("Red".AsTyped<Color>(), Shade.LightGrey), options);

        Assert.Equal("""{"Color":"Red","Shade":"light-grey"}""", json);
        Assert.Equal(new Paint("red".AsTyped<Color>(), Shade.LightGrey), JsonSerializer.Deserialize<Paint>(json, options));
        // Besides the EnumMember value, the converter also reads the member name.
        Assert.Equal(Shade.LightGrey, JsonSerializer.Deserialize<Shade>("\"LightGrey\"", options));
        // An unknown text reads as Dark rather than throwing.
        Assert.Equal(Shade.Dark, JsonSerializer.Deserialize<Shade>("\"unknown\"", options));
        // A number that is not a member is written as a quoted string.
        Assert.Equal("\"5\"", JsonSerializer.Serialize((Shade)5, options));
        // A JSON null for a typed string becomes a null reference.
        Assert.Null(JsonSerializer.Deserialize<Paint>("""{"Color":null,"Shade":"Dark"}""", options)!.Color);
    }
}
