/*
 * Provides string checks, parsing and file-extension content types. Blank input fails every check
 * that calls IsValidStr; the phone check reuses the digit check, and the try-form of the lookup
 * treats an empty content type as failure.
 */
using System.Globalization;
using System.Net.Mime;

namespace  Jalvavik.Api.Core.Extensions;

public static class StringExtensions
{
    /// <summary>
    /// Needs a non-empty string, since it indexes the first character; only that character is
    /// lowered.
    /// </summary>
    public static string ToCamelCase(this string str)
       => char.ToLowerInvariant(str[0]) + str[1..];


	public static bool IsDigitsOnly(this string str, out int number)
    { // c# doesn't have a isnumeric function so i wrote my own
        number = 0;
		if (!IsValidStr(str))
			return false;

		foreach (char c in str)
        {
            if (!char.IsDigit(c))
				return false;
		}

		// Digit-only text can still overflow int: "9999999999" passes the loop but parsing fails,
		// so the result is false.
		return int.TryParse(str, out number);
	}

    /// <summary>
    /// Accepts digits with at most one decimal mark, a point or a comma: "123", "123.1", "123,45".
    /// </summary>
    public static bool IsDigitsOnlyDecimal(this string str, out decimal number)
    {
        number = 0;
        // Commas become points before invariant parsing, so "123,45" yields 123.45; signs, spaces
        // and "1,234.5" fail.
        return IsValidStr(str)
            && decimal.TryParse(str.Replace(',', '.'), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number);
    }

    public static bool IsDigitsOnly(this string str)
    { // c# doesn't have a isnumeric function so i wrote my own
        return str.IsDigitsOnly(out _);
	}

    /// <summary>
    /// Null, empty and whitespace-only strings are not valid.
    /// </summary>
    public static bool IsValidStr(this string str)
        => !string.IsNullOrWhiteSpace(str);

    /// <summary>
    /// The round-trip through the hyphenated "D" form rejects braced or unhyphenated GUIDs,
    /// ignoring letter case.
    /// </summary>
    public static bool IsValidUUID(this string str)
        => IsValidStr(str) && Guid.TryParse(str, out var uuid) && uuid.ToString("D").Equals(str, StringComparison.OrdinalIgnoreCase);

	public static bool StrContains(this string str, string value)
       => !string.IsNullOrEmpty(str) && !string.IsNullOrEmpty(value) && str.Contains(value, StringComparison.Ordinal);

	public static bool IsValidPhoneNumber(this string phone)
    {
		// Ten-digit numbers from 05 to 07 stay below int's maximum, so parsing never overflows
		// here.
		if (phone == null || !IsValidStr(phone) || !IsDigitsOnly(phone, out _))
			return false;

		if (phone.Length != 10)
			return false;

		if (!phone.StartsWith("07", StringComparison.Ordinal) && 
            !phone.StartsWith("06", StringComparison.Ordinal) && 
            !phone.StartsWith("05", StringComparison.Ordinal))
			return false;

		if (phone.Length != 10)
			return false;

		return true;
	}

    /// <summary>
    /// Matching is case-sensitive, so ".JPG" maps to an empty string.
    /// </summary>
    public static string AsContentType(this string fileExtension)
        => fileExtension switch
        {
            ".jpg" => MediaTypeNames.Image.Jpeg,
			".jpeg" => MediaTypeNames.Image.Jpeg,
            ".png" => "image/png",
			".pdf" => MediaTypeNames.Application.Pdf,
			".exe" => MediaTypeNames.Application.Octet,
			_ => string.Empty,
        };

	public static bool TryAsContentType(this string fileExtension, out string contentType)
    {
        contentType = fileExtension.AsContentType();
		return contentType.IsValidStr();
    }
}
