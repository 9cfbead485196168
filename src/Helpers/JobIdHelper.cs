using System.Diagnostics.CodeAnalysis;

namespace Core.Shared.Helpers;

/// <summary>
/// API'den gelen JobId değerlerini normalize eder.
/// URL path üzerinden gelen değer muhtemel olarak URL encoded olarak gelmekte.
/// </summary>
public static class JobIdHelper
{
    /// <summary>
    /// Caps the repeated decoding so a deeply nested encoding stops after five rounds.
    /// </summary>
    private const int MaxDecodePasses = 5;

    [return: NotNullIfNotNull(nameof(jobId))]
    public static string? Decode(string? jobId)
    {
        if (string.IsNullOrEmpty(jobId))
        {
            return jobId;
        }

        var current = jobId;

        // http://test/5600404?jobId=f2ba13cd-470d-49e5-bb8b-89ecf0d761f9%253Ffoo%253Dbar
        // example will be handled with this pass logic.
        for (var pass = 0; pass < MaxDecodePasses; pass++)
        {
            // Each pass strips one layer: "%253F" becomes "%3F", then "?", and the loop stops once
            // a pass changes nothing.
            var decoded = Uri.UnescapeDataString(current);
            if (string.Equals(decoded, current, StringComparison.Ordinal))
            {
                break;
            }

            current = decoded;
        }

        return current;
    }
}
