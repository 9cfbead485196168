using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace System;

public static class StringExtensions
{
    // Constants
    private const string NumericMask = "*#NUMERIC#*";

    /// <summary>
    /// Returns the whole input when it is shorter than length. A null input or a length of zero or
    /// less gives an empty string.
    /// </summary>
    public static string Right(this string input, int length)
    {
        if (string.IsNullOrEmpty(input) || length <= 0)
        {
            return string.Empty;
        }
        return input.Length <= length ? input : input[^length..];
    }

    public static string Left(this string input, int length)
    {
        if (string.IsNullOrEmpty(input) || length <= 0)
        {
            return string.Empty;
        }
        return input.Length <= length ? input : input[..length];
    }

    /// <summary>
    /// Checks run in this order: empty, numeric, short, long. A value of digits and separators is
    /// fully hidden whatever its length. Otherwise "secret" becomes "s****t", and over 100
    /// characters becomes "***REDACTED***".
    /// </summary>
    public static string MaskMiddleOfString(this string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return "***REDACTED***";
        }

        if (IsNumericValue(value))
        {
            return NumericMask;
        }

        // Do not allow any value that is less than 4 characters - show asterisk for the length of the string
        if (value.Length < 4)
        {
            // Gives one asterisk per character, so "abc" becomes "***".
            return "*".PadRight(value.Length, '*');
        }

        // Regardless of value, do not allow strings over 100 characters
        if (value.Length > 100)
        {
            return "***REDACTED***";
        }

        var visibleCharacters = 1; // Number of characters to show at the start and end
        var maskedCharacters = value.Length - (visibleCharacters * 2); // Length of the masked section      

        var result = new StringBuilder(value.Length);
        result.Append(value.Substring(0, visibleCharacters)); // Append the first visible characters
        result.Append(new string('*', maskedCharacters)); // Append the masked section
        result.Append(value.Substring(value.Length - visibleCharacters, visibleCharacters)); // Append the last visible characters

        return result.ToString();
    }

    private static bool IsNumericValue(string value)
    {
        // Ensure the value has at least one numeric character
        var hasNumeric = false;

        // Only digits and the separators space, plus, minus, comma and period are allowed. A
        // string of separators alone is not numeric, because hasNumeric stays false.
        foreach (char c in value)
        {
            if (char.IsDigit(c))
            {
                hasNumeric = true;
                continue; // Found a numeric, keep checking
            }

            // Check for allowed non-numeric characters in a phone number
            if (!(c == ' ' || c == '+' || c == '-' || c == ',' || c == '.'))
            {
                return false; // Not a valid phone number
            }
        }

        // Ensure the value has at least one numeric character
        return hasNumeric;
    }

    /// <summary>
    /// Names are matched on local name ignoring case, so namespace prefixes are ignored. Attributes
    /// are left alone. Invalid XML throws from XDocument.Parse.
    /// </summary>
    public static string MaskXmlElements(this string xmlString, string[] elementsToMask)
    {
        // Load the XML document
        var propertiesToMaskSet = new HashSet<string>(elementsToMask, StringComparer.OrdinalIgnoreCase);

        var doc = XDocument.Parse(xmlString);

        // Query all elements that match the provided names and are not attributes
        var elementsWhereFound = doc.Descendants().Where(e => propertiesToMaskSet.Contains(e.Name.LocalName));

        // Mask text in all found elements (only modify elements, not attributes)
        foreach (var element in elementsWhereFound)
        {
            // Only process elements that have content (not empty/null)
            if (!string.IsNullOrEmpty(element.Value))
            {
                // Value joins the text of all descendants, and setting it replaces the child
                // elements with plain text. A masked parent therefore drops its nested elements.
                element.Value = element.Value.MaskMiddleOfString();
            }
        }

        // Return the modified XML as a string from the doc to protect from null
        return doc.ToString();
    }

    public static string MaskAllXmlElements(this string xmlString, string[]? skipElements = null)
    {
        var doc = XDocument.Parse(xmlString);

        // Create HashSet for skip elements (case insensitive) if provided
        var skipElementsSet = skipElements != null && skipElements.Length > 0 ? new HashSet<string>(skipElements, StringComparer.OrdinalIgnoreCase) : null;

        // Mask every text node, also text beside child elements; text anywhere under a skipped
        // element stays as it is, as a skipped JSON property keeps its whole subtree.
        var allTexts = doc.DescendantNodes().OfType<XText>().ToList();
        foreach (var text in allTexts)
        {
            // Check if this text lies under an element in the skip list
            var shouldSkip = skipElementsSet != null && text.Ancestors().Any(a => skipElementsSet.Contains(a.Name.LocalName));

            if (!shouldSkip && !string.IsNullOrEmpty(text.Value))
            {
                text.Value = text.Value.MaskMiddleOfString();
            }
        }

        // Return the modified XML as a string from the doc to protect from null
        return doc.ToString();
    }

    public static string ToUpperAndNormalize(this string s)
    {
        // Uppercasing is done before FormD decomposition, so accents are split off and removed.
        // For example "é" becomes "É" and then "E".
        s = s.ToUpper(CultureInfo.GetCultureInfo("en-US"));
        var normalized = new string(
        [.. s.Normalize(NormalizationForm.FormD)
            .Where(c => char.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)]).Replace('İ', 'I');
        
        return normalized.ToUpperInvariant();
    }

    public static string ToLowerAndNormalize(this string s)
    {
        s = s.ToLower(CultureInfo.GetCultureInfo("en-US"));
        return new string(
            [.. s.Normalize(NormalizationForm.FormD).Where(c => char.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)]).Replace('ı', 'i');
    }
}
