using System.Text.RegularExpressions;
using Core.Shared;

namespace System;

public static class RegexExtension
{
    /// <summary>
    /// Replaces date regex patterns in the format %[date regex][+n][d|M|y]% with actual date values
    /// </summary>
    /// <param name="text">Text containing date patterns</param>
    /// <returns>Text with date patterns replaced</returns>
    public static string ReplaceDateRegex(this string text)
    {
        // Updated regex to include '.' character in the format specifier
        var dateRegex = "%([dMyHhmsf_.-]+)([+-]\\d+[dMyM])?%";
        var matches = Regex.Matches(text, dateRegex);

        foreach (Match match in matches)
        {
            // Get the complete matched pattern
            var fullPattern = match.Value;

            var dateFormat = match.Groups[1].Value;
            var offsetPattern = match.Groups[2].Success ? match.Groups[2].Value : null;

            // Local time is used, so the same mask gives a different date on hosts in different
            // time zones.
            var dateToUse = DateTime.Now;

            // Only one unit applies per token, because the regex allows a single letter. For
            // example "+1d" adds one day and "-2M" subtracts two months.
            if (offsetPattern != null)
            {
                // This check ignores case, so both "M" and "m" add months. No offset in minutes is
                // possible.
                if (offsetPattern.EndsWith("m", StringComparison.OrdinalIgnoreCase))
                {
                    dateToUse = dateToUse.AddMonths(SafeParser.ParseInt(offsetPattern.Replace("m", string.Empty, StringComparison.OrdinalIgnoreCase)));
                }
                if (offsetPattern.EndsWith("d", StringComparison.OrdinalIgnoreCase))
                {
                    dateToUse = dateToUse.AddDays(SafeParser.ParseInt(offsetPattern.Replace("d", string.Empty, StringComparison.OrdinalIgnoreCase)));
                }
                if (offsetPattern.EndsWith("y", StringComparison.OrdinalIgnoreCase))
                {
                    dateToUse = dateToUse.AddYears(SafeParser.ParseInt(offsetPattern.Replace("y", string.Empty, StringComparison.OrdinalIgnoreCase)));
                }
            }

            // Replace changes every copy of this token at once, so a later match of the same token
            // finds nothing left to change.
            // A single letter is marked with '%' so that it is read as a custom format, e.g. "d"
            // gives the day rather than the short date.
            text = text.Replace(fullPattern, dateToUse.ToString(dateFormat.Length == 1 ? "%" + dateFormat : dateFormat));
        }

        return text;
    }

    /// <summary>
    /// Date tokens are expanded first, so "%yyyyMMdd%" becomes literal digits. Any %letters% still
    /// left after escaping become a run of exactly that many digits, so "%ab%" turns into \d{2}.
    /// </summary>
    public static string ConvertMaskToRegex(this string filemask)
    {
        // First replace date patterns with actual values
        filemask = ReplaceDateRegex(filemask);
        
        // Escape all characters, then map the escaped * to .* and the escaped ? to .
        string regexMask = Regex.Escape(filemask);
        string pattern = @"%[a-zA-Z]+%";

        string result = Regex.Replace(regexMask, pattern, match =>
        {
            int numDigits = match.Value.Trim('%').Length; // Determine the number of digits inside %
            return $"\\d{{{numDigits}}}"; // Replace with {n} notation
        });

        return "^" + result.Replace("\\*", ".*").Replace("\\?", ".") + "$";
    }

    public static string ConvertGlobToRegex(this string mask)
    {
        // A null or empty mask matches everything, and this pattern has no anchors.
        if (string.IsNullOrEmpty(mask)) return ".*"; // Match all files if the mask is empty or null
        // Only * and ? have a meaning. Every other character, dots included, is matched literally.
        string regexMask = Regex.Escape(mask).Replace("\\*", ".*").Replace("\\?", ".");
        return "^" + regexMask + "$";
    }
}
