namespace Core.Shared.Helpers;

public static class StringOperationHelpers
{
    /// <summary>
    /// Splits text by char and returns (suffix, part) pairs for non-empty parts.
    /// Suffix is the 1-based position of the part in the split result.
    /// </summary>
    public static IList<Tuple<string, string>> SeparateTextBySplitChar(string text, char splitChar)
    {
        var result = new List<Tuple<string, string>>();
        var parts = text.Split(splitChar);
        // Suffixes come from positions in the raw split, so "a,,b" gives ("1","a") and ("3","b"),
        // with gaps where parts were empty.
        for (int i = 0; i < parts.Length; i++)
        {
            if (!string.IsNullOrEmpty(parts[i]))
            {
                var suffix = (i + 1).ToString();
                result.Add(new Tuple<string, string>(suffix, parts[i]));
            }
        }

        return result;
    }

    /// <summary>
    /// Rakam dışı karakterleri siler, ardından baştaki sıfırları atar.
    /// "0090 500 000 00 00" → "905000000000".
    /// </summary>
    public static string ExtractNumeric(string? input)
    {
        if (string.IsNullOrWhiteSpace(input))
        {
            return string.Empty;
        }

        var numericChars = new string(input.Where(char.IsDigit).ToArray());

        // An input of only zeros, such as "000", gives an empty string.
        return numericChars.TrimStart('0');
    }
}
