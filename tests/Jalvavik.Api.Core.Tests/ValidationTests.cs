/*
 * Tests the library's validation attributes, each called directly through IsValid with one value,
 * and class-level and cross-property rules run through Validator.TryValidateObject. Two small
 * subclasses build list and UUID-or-choice validators from the base attributes.
 */
using System.ComponentModel.DataAnnotations;
using Jalvavik.Api.Core.Validation;

namespace Jalvavik.Api.Core.Tests;

public class ValidationTests
{
    /// <summary>
    /// The true flag makes it check each comma-separated part, so "a,b" passes and "a,c" fails.
    /// </summary>
    private sealed class ListOfAttribute() : BaseAnyOfAttribute(true, "a", "b");

    /// <summary>
    /// A value passes if it is one of the choices or a UUID.
    /// </summary>
    private sealed class StateOrIdAttribute() : BaseUUIDOrAnyOfAttribute("open", "closed");

    private const string Id = "3f2504e0-4f89-11d3-9a0c-0305e82c3301";

    private static readonly Dictionary<string, ValidationAttribute> Attributes = new()
    {
        ["anyOf"] = new AnyOfAttribute("red", "blue"),
        ["language"] = new LanguageAttribute(),
        ["uuid"] = new UuidAttribute(),
        ["phone"] = new PhoneNumberAttribute(),
        ["numbers"] = new NumbersOnlyAttribute(),
        ["listOf"] = new ListOfAttribute(),
        ["stateOrId"] = new StateOrIdAttribute(),
    };

    /// <summary>
    /// Null passes anyOf and uuid but fails numbers. A UUID in braces fails. A phone number passes
    /// only if it has ten digits and starts as the rows show. Numbers accept one dot or comma as
    /// the decimal mark.
    /// </summary>
    [Theory]
    [InlineData("anyOf", "red", true)]
    [InlineData("anyOf", "green", false)]
    [InlineData("anyOf", null, true)]
    [InlineData("language", "Ar", true)]
    [InlineData("language", "de", false)]
    [InlineData("uuid", Id, true)]
    [InlineData("uuid", "{" + Id + "}", false)]
    [InlineData("uuid", null, true)]
    [InlineData("phone", "0712345678", true)]
    [InlineData("phone", "0812345678", false)]
    [InlineData("phone", "071234567", false)]
    [InlineData("numbers", "123.1", true)]
    [InlineData("numbers", "123,45", true)]
    [InlineData("numbers", "1.2.3", false)]
    [InlineData("numbers", null, false)]
    [InlineData("listOf", "a,b", true)]
    [InlineData("listOf", "a,c", false)]
    [InlineData("listOf", "b", true)]
    [InlineData("stateOrId", "open", true)]
    [InlineData("stateOrId", Id, true)]
    [InlineData("stateOrId", "pending", false)]
    public void AttributeAcceptsOrRefuses(string attribute, string? value, bool valid)
        => Assert.Equal(valid, Attributes[attribute].IsValid(value));

    private sealed class Transfer
    {
        /// <summary>
        /// The rule holds when either side is null, as the last two rows show.
        /// </summary>
        [NotEqualTo(nameof(To))]
        public string? From { get; set; }

        public string? To { get; set; }
    }

    [Theory]
    [InlineData("a", "b", true)]
    [InlineData("a", "a", false)]
    [InlineData(null, "a", true)]
    [InlineData("a", null, true)]
    public void NotEqualToComparesTheOtherProperty(string? from, string? to, bool valid)
    {
        var transfer = new Transfer { From = from, To = to };
        // The final true makes property attributes run too, not just the required checks.
        Assert.Equal(valid, Validator.TryValidateObject(transfer, new ValidationContext(transfer), null, true));
    }

    [Theory]
    [InlineData(null, null, false)]
    [InlineData(null, "a@example.org", true)]
    public void AtLeastOnePropertyRequiredNeedsOneOfTheProperties(string? phone, string? email, bool valid)
    {
        var request = new ContactRequest { Phone = phone, Email = email };
        var results = new List<ValidationResult>();

        // Language keeps its valid default and a null Phone passes its own attribute, so the only
        // failure possible here is the class-level one.
        Assert.Equal(valid, Validator.TryValidateObject(request, new ValidationContext(request), results, true));
        if (!valid)
            Assert.Equal("At least one of the properties must be set and non-empty.", results.Single().ErrorMessage);
    }
}
