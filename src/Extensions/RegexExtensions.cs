/*
 * Collapses every run of whitespace into one replacement, e.g. "a  b\tc" with "_" becomes "a_b_c".
 */
using System.Text.RegularExpressions;

namespace Core.Shared.Extensions;

public static class RegexExtensions
{
    private static readonly Regex Whitespace = new(@"\s+");

    public static string ReplaceWhitespace(this string input, string replacement)
    {
        return Whitespace.Replace(input, replacement);
    }
}
