/*
 * Copies an input's content-logging type and its mask include/exclude name lists onto an
 * HttpClient's default request headers, so later requests from that client carry them.
 */
using System.Net.Http.Headers;

namespace Core.Shared.Helpers.Http;

public static class ContentLoggingHeaderExtensions
{
    public static void ApplyContentLoggingHeaders(this HttpClient client,
        IContentLoggingAware input)
    {
        if (client == null || input == null)
        {
            return;
        }

        var headers = client.DefaultRequestHeaders;

        // Remove before Add replaces the value from an earlier call instead of adding a second
        // one.
        headers.Remove(AppConstants.ContentLoggingTypes);
        headers.Add(AppConstants.ContentLoggingTypes, input.ContentLoggingType.ToString());

        // Lists are joined with ';' and written only when non-empty; otherwise any header set by
        // an earlier call stays in place.
        if (input.MaskExcludeProperties is { Count: > 0 })
        {
            headers.Remove(AppConstants.LogMaskExclude);
            headers.Add(AppConstants.LogMaskExclude, string.Join(";", input.MaskExcludeProperties));
        }

        if (input.MaskProperties is { Count: > 0 })
        {
            headers.Remove(AppConstants.LogMaskInclude);
            headers.Add(AppConstants.LogMaskInclude, string.Join(";", input.MaskProperties));
        }
    }
}
