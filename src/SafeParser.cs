using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Core.Shared;

/// <summary>
/// Parsing and naming helpers. ParseInt gives 0 for text that is not a whole number; ComputeMD5 and
/// GetSafeQueueName throw on null.
/// </summary>
public static class SafeParser
{
    public static string ComputeMD5(string value) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(value)));

    /// <summary>
    /// Lower case, with every character other than a letter, digit, '_' or '-' replaced by '_'.
    /// </summary>
    public static string GetSafeQueueName(string value) => Regex.Replace(value.ToLowerInvariant(), "[^a-z0-9_-]", "_");

    public static int ParseInt(string value) =>
        int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result) ? result : 0;
}
