/*
 * Static helpers that HeaderNeutralHttpClientInspector uses to read its per-request logging
 * options from headers and to prepare headers for logging. Header parsing errors never escape:
 * each reader falls back to All or to an empty array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Core.Shared.Extensions;
using Core.Shared.Settings;

namespace Core.Shared.Helpers.Http;

public class HttpClientInspectorHelper {
    /// <summary>
    /// Only the first header value is parsed, ignoring case, so "none" gives None; a missing
    /// header, an empty or unknown value, or any exception yields All.
    /// </summary>
    public static ContentLoggingType GetContentLoggingType(HttpRequestMessage request) {
        try {
            if (request.Headers.Contains(AppConstants.ContentLoggingTypes)) {
                var contentLoggingType = request.Headers.GetValues(AppConstants.ContentLoggingTypes).FirstOrDefault();
                if (!string.IsNullOrEmpty(contentLoggingType) &&
                    Enum.TryParse(contentLoggingType, true, out ContentLoggingType result)) {
                    return result;
                }
            }
            else {
                return ContentLoggingType.All;
            }
        }
        catch (Exception) {
            return ContentLoggingType.All;
        }

        return ContentLoggingType.All;
    }

    /// <summary>
    /// Values are split on semicolons with empty parts dropped, then trimmed, so "id; name;;ssn"
    /// gives id, name and ssn. No header gives an empty array.
    /// </summary>
    public static string[] GetExludedMaskedProperties(HttpRequestMessage request) {
        try {
            if (request.Headers.Contains(AppConstants.LogMaskExclude)) {
                var maskedProperties = request.Headers.GetValues(AppConstants.LogMaskExclude);
                if (maskedProperties != null && maskedProperties.Any()) {
                    return maskedProperties.SelectMany(v => v.Split(';', StringSplitOptions.RemoveEmptyEntries))
                        .Select(v => v.Trim())
                        .ToArray();
                }
            }
        }
        catch (Exception) {
            return Array.Empty<string>();
        }

        return Array.Empty<string>();
    }

    /// <summary>
    /// Parsed exactly like the exclude list but from the include header; the inspector masks these
    /// properties whenever a body is logged.
    /// </summary>
    public static string[] GetIncludeMaskedProperties(HttpRequestMessage request) {
        try {
            if (request.Headers.Contains(AppConstants.LogMaskInclude)) {
                var maskedProperties = request.Headers.GetValues(AppConstants.LogMaskInclude);
                if (maskedProperties != null && maskedProperties.Any()) {
                    return maskedProperties.SelectMany(v => v.Split(';', StringSplitOptions.RemoveEmptyEntries))
                        .Select(v => v.Trim())
                        .ToArray();
                }
            }
        }
        catch (Exception) {
            return Array.Empty<string>();
        }

        return Array.Empty<string>();
    }

    /// <summary>
    /// Multiple values of one header are joined with semicolons, and values of sensitive names go
    /// through MaskMiddleOfString; keys keep their original spelling.
    /// </summary>
    public static Dictionary<string, string> MaskHeaders(HttpHeaders headers) {
        var maskedHeaders = new Dictionary<string, string>();
        foreach (var header in headers) {
            var headerValue = string.Join(";", header.Value);
            maskedHeaders[header.Key] = IsSensitiveHeader(header.Key) ? headerValue.MaskMiddleOfString() : headerValue;
        }

        return maskedHeaders;
    }

    /// <summary>
    /// Maps a logging mode to whether the given step is logged. All, AllNodes and the two mixed
    /// mask modes log both steps, the Request and Response pairs log only their own step, and None
    /// or an unknown value logs nothing.
    /// </summary>
    public static bool ShouldLog(ContentLoggingType contentLoggingTypes, ContentLoggingSteps loggingStep) {
        return contentLoggingTypes switch {
            ContentLoggingType.All or ContentLoggingType.AllNodes or ContentLoggingType
                    .MaskRequestRawResponse
                or ContentLoggingType.MaskResponseRawRequest => true,
            ContentLoggingType.Request => loggingStep == ContentLoggingSteps.Request,
            ContentLoggingType.Response => loggingStep == ContentLoggingSteps.Response,
            ContentLoggingType.RequestNodes => loggingStep == ContentLoggingSteps.Request,
            ContentLoggingType.ResponseNodes => loggingStep == ContentLoggingSteps.Response,
            ContentLoggingType.None => false,
            _ => false
        };
    }

    /// <summary>
    /// Matches by case-insensitive substring, so X-Access-Token, Set-Cookie and Proxy-Authorization
    /// all count as sensitive.
    /// </summary>
    private static bool IsSensitiveHeader(string key) {
        return key.Contains("token", StringComparison.OrdinalIgnoreCase) ||
               key.Contains("password", StringComparison.OrdinalIgnoreCase) ||
               key.Contains("secret", StringComparison.OrdinalIgnoreCase) ||
               key.Contains("credential", StringComparison.OrdinalIgnoreCase) ||
               key.Contains("authorization", StringComparison.OrdinalIgnoreCase) ||
               key.Contains("cookie", StringComparison.OrdinalIgnoreCase) ||
               key.Contains("api-key", StringComparison.OrdinalIgnoreCase) ||
               key.Contains("apikey", StringComparison.OrdinalIgnoreCase);
    }
}
