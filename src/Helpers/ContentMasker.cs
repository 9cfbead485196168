/*
 * Masks sensitive values in JSON, XML and URL query strings before they are logged or displayed,
 * replacing each chosen value with the result of MaskMiddleOfString. The names to mask come from a
 * built-in default list merged with LoggerSettings, and that list is kept in a static cache shared
 * by every instance; a settings change clears the cache so the next call rebuilds it. JSON is
 * parsed into a JsonNode tree, edited in place by recursive walkers and then written back out,
 * while XML is passed to string extension methods. Exceptions raised while parsing or masking are
 * caught, and the original text is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Encodings.Web;
using System.Text.Unicode;
using System.Text;
using System.Threading;
using Core.Shared.Interfaces;
using Core.Shared.Logger;
using Microsoft.Extensions.Options;

namespace Core.Shared.Helpers;

/// <summary>
/// Thread-safe data masking service
/// </summary>
public class ContentMasker: IContentMasker, IScopedService
{
    /// <summary>
    /// Read through CurrentValue on each call that needs settings, so MaskAllExcludePropertyList
    /// changes apply at once, while the named mask lists reach masking only through the static
    /// cache.
    /// </summary>
    private readonly IOptionsMonitor<LoggerSettings> _loggerSettings;
    /// <summary>
    /// Static, so it guards the cache shared by every instance; both the lazy build and the
    /// OnChange reset take it.
    /// </summary>
    private static readonly object _lockObject = new object();
    
    // JSON serialization options (cached for performance)
    private static readonly JsonSerializerOptions _jsonOutputOptions = new()
    {
        Encoder = JavaScriptEncoder.Create(UnicodeRanges.All)
    };

    /// <summary>
    /// Default properties to mask
    /// </summary>
    private static readonly string[] DefaultMaskedProperties =
    [
       // Authentication/credentials
        "password",          // Full word (case-insensitive)
        "pass",              // Short form
        "pwd",               // Alternative abbreviation
        "username",          // Full word
        "user",              // Short form
        "user_id",
        "userid",
        "login",
        "token",
        "access_token",
        "refresh_token",
        "authToken",
        "authorization",

        // Personal identification
        "tckn",              // TC Kimlik No (Turkish acronym)
        "tcno",              // Alternative
        "kimlikno",          // Turkish name
        "identificationNumber",
        "citizenshipNumber",

        // Financial/tax
        "taxno",
        "taxid",
        "vergiNo",           // Turkish
        "secret",
        "customerid",
        "customerno",
        "customer_id",
        "clientid",
        "client_id",
        "clientsecret",
        "client_secret",

        // Personal names
        "name",              // Full word
        "firstname",
        "lastname",
        "surname",
        "middlename",
        "fullName",

        // Contact information
        "email",
        "emailAddress",
        "phone",
        "phoneNumber",
        "gsm",
        "mobile",

        // Address
        "address",
        "street",
        "city",
        "postalcode",
        "zipcode",

        // Banking
        "iban",
        "bankAccount",
        "accountNumber",
        "cardnumber",
        "creditcard",
        "cvv",
        "expiration",

        // Dates
        "birthdate",
        "birthday",
        "dateofbirth",

        // Security
        "securityquestion",
        "securityanswer",

        // Application-specific properties
        "sensitiveText",
        "protectedText",
        "confidentialText",
        "hiddenValue",
        "secureText",
        "privateKey",
        "passphrase",
        "X-APISIX-KEY",
    ];

    /// <summary>
    /// Object keys whose whole subtree is masked in job payloads
    /// </summary>
    private static readonly string[] DefaultWholesaleObjectKeys =
    [
        "SharedParameters",
    ];

    // Cache for masked property list (static to share across instances)
    private static List<string>? _cachedMaskedProperties = null;
    /// <summary>
    /// Stays 0 until the first instance subscribes to settings changes and is then 1, which stops
    /// later instances from adding more OnChange handlers.
    /// </summary>
    private static int _changeSubscribed;

    public ContentMasker(IOptionsMonitor<LoggerSettings> loggerSettings)
    {
        _loggerSettings = loggerSettings ?? throw new ArgumentNullException(nameof(loggerSettings));
        // Exchange returns the old value, so only the first constructor to run sees 0 and
        // subscribes, even when two run at once.
        if (Interlocked.Exchange(ref _changeSubscribed, 1) == 0)
        {
            loggerSettings.OnChange(_ =>
            {
                lock (_lockObject)
                {
                    // Clearing rather than rebuilding means the next GetMaskedPropertyList call
                    // builds the list from the new settings.
                    _cachedMaskedProperties = null;
                }
            });
        }
    }
    
    /// <summary>
    /// Masks ALL properties in JSON and XML data
    /// </summary>
    public string MaskAllData(string content, bool isXml = false, string[]? skipProperties = null)
    {
        // Blank text and the literal null come back untouched; JSON that parses to a null node
        // also ends at the final return.
        if (string.IsNullOrWhiteSpace(content) || content == "null")
        {
            return content;
        }

        // LoggerSettings.MaskAllExcludePropertyList her zaman uygulanır.
        skipProperties = MergeWithMaskAllExcludes(skipProperties);

        // A parse or masking exception is swallowed, so malformed input is returned as it was
        // rather than thrown to the caller.
        try
        {
            if (isXml)
            {
                return content.MaskAllXmlElements(skipProperties);
            }
            var jsonNode = JsonNode.Parse(content);
            if (jsonNode != null)
            {
                // Masks every scalar in the tree except those under skipped names, e.g.
                // {"id":42,"note":"x"} with no skips has both values replaced by masked strings.
                var maskedNode = MaskAllJsonProperties(jsonNode, skipProperties);
                // The encoder allows all Unicode ranges, so non-ASCII text such as Turkish letters
                // stays readable instead of being escaped.
                return maskedNode.ToJsonString(_jsonOutputOptions);
            }
        }
        catch
        {
        }

        return content;
    }

    /// <summary>
    /// Masks content that likely contains sensitive information
    /// </summary>
    public string MaskSensitiveData(string content, bool isXml = false)
    {
        // Same as the overload below with no additions and no exclusions, so only the cached
        // configured list applies.
        return MaskSensitiveData(content, isXml, null, null);
    }

    /// <summary>
    /// Masks properties from both the configured list and additional properties
    /// </summary>
    public string MaskSensitiveData(string content, bool isXml, 
        IEnumerable<string>? additionalMaskProperties, IEnumerable<string>? excludeProperties)
    {
        if (string.IsNullOrWhiteSpace(content) || content == "null")
        {
            return content;
        }

        try
        {
            // Configured list plus additions, minus exclusions, all compared case-insensitively.
            var propertiesToMask = GetEffectiveMaskedProperties(additionalMaskProperties, excludeProperties);
            
            // Maskelenecek property kalmazsa orijinal content döner.
            if (propertiesToMask.Length == 0)
            {
                // Exclusions that cover every name leave nothing to mask, so parsing is skipped.
                return content;
            }

            if (isXml)
            {
                return content.MaskXmlElements(propertiesToMask);
            }

            var jsonNode = JsonNode.Parse(content);
            if (jsonNode != null)
            {
                var maskedNode = MaskJsonProperties(jsonNode, propertiesToMask);
                return maskedNode.ToJsonString(_jsonOutputOptions);
            }
        }
        catch { }

        return content;
    }

    /// <summary>
    /// Masks only the given properties in JSON or XML content
    /// </summary>
    public string MaskProperties(string content, IEnumerable<string> propertiesToMask, bool isXml = false)
    {
        // Unlike MaskSensitiveData, the configured and default lists are ignored and only the
        // caller's names apply; a null list returns content unchanged.
        if (string.IsNullOrWhiteSpace(content) ||
            content == "null" ||
            propertiesToMask == null)
        {
            return content;
        }

        // Blank names are dropped and names differing only in case collapse, e.g.
        // ["Email","email"," "] becomes ["Email"].
        var maskProps = propertiesToMask
            .Where(p => !string.IsNullOrWhiteSpace(p))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToArray();

        if (maskProps.Length == 0)
        {
            return content;
        }

        try
        {
            if (isXml)
            {
                return content.MaskXmlElements(maskProps);
            }

            var jsonNode = JsonNode.Parse(content);
            if (jsonNode != null)
            {
                return MaskJsonProperties(jsonNode, maskProps)
                    .ToJsonString(_jsonOutputOptions);
            }
        }
        catch
        {
        }

        return content;
    }

    /// <summary>
    /// Masks a JSON job payload for display: a name from the cached list masks its value, and a
    /// wholesale key masks every scalar beneath it.
    /// </summary>
    public string MaskJobPayloadForDisplay(
        string content,
        IEnumerable<string>? wholesaleObjectKeys = null)
    {
        if (string.IsNullOrWhiteSpace(content) || content == "null")
        {
            // Null input becomes an empty string here, while blank or literal null text is
            // returned as given.
            return content ?? string.Empty;
        }

        // A null argument falls back to the default wholesale keys; an empty collection means no
        // key is masked wholesale.
        var wholeKeys = (wholesaleObjectKeys ?? DefaultWholesaleObjectKeys)
            .Where(k => !string.IsNullOrWhiteSpace(k))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToArray();

        // ToArray copies the shared cached list, so the walk works on its own array.
        return MaskJobPayloadCore(
            content,
            GetMaskedPropertyList().ToArray(),
            wholeKeys);
    }

    /// <summary>
    /// Used by the top-level call and again for array items holding JSON text, which is how
    /// serialized payloads nested inside arrays get masked too.
    /// </summary>
    private string MaskJobPayloadCore(
        string content,
        string[] sensitiveKeys,
        string[] wholesaleKeys)
    {
        if (string.IsNullOrWhiteSpace(content) || content == "null")
        {
            return content;
        }

        try
        {
            var jsonNode = JsonNode.Parse(content);
            if (jsonNode == null)
            {
                return content;
            }

            MaskJobPayloadNode(jsonNode, sensitiveKeys, wholesaleKeys);
            // The tree was edited in place, so the parsed root itself is serialized.
            return jsonNode.ToJsonString(_jsonOutputOptions);
        }
        catch
        {
            return content;
        }
    }

    private void MaskJobPayloadNode(
        JsonNode node,
        string[] sensitiveKeys,
        string[] wholesaleKeys)
    {
        if (node is JsonObject obj)
        {
            // ToList snapshots the pairs, so the loop can continue while MaskLeafOrSubtree writes
            // new values into obj.
            foreach (var pair in obj.ToList())
            {
                var child = pair.Value;
                // JSON null values are left as they are, even under a sensitive key.
                if (child == null)
                {
                    continue;
                }

                var maskProperty = sensitiveKeys.Contains(
                    pair.Key,
                    StringComparer.OrdinalIgnoreCase);
                var maskWholesale = wholesaleKeys.Contains(
                    pair.Key,
                    StringComparer.OrdinalIgnoreCase);

                // Both kinds of match go through MaskLeafOrSubtree, so a sensitive key holding an
                // object is masked throughout just like a wholesale key; only unmatched children
                // are walked further.
                if (maskProperty || maskWholesale)
                {
                    MaskLeafOrSubtree(obj, pair.Key, child);
                }
                else
                {
                    // Scalar children arrive here and return at once, so a JSON string stored
                    // under an object key is not re-parsed; only array items are.
                    MaskJobPayloadNode(child, sensitiveKeys, wholesaleKeys);
                }
            }

            return;
        }

        // Scalars have nothing to walk.
        if (node is not JsonArray arr)
        {
            return;
        }

        for (var i = 0; i < arr.Count; i++)
        {
            var item = arr[i];
            if (item == null)
            {
                continue;
            }

            // Only string items whose first non-space character is { or [ are treated as embedded
            // JSON; numbers and booleans fall through to the walk below and are left as they are.
            if (item is JsonValue scalar &&
                scalar.TryGetValue<string>(out var text) &&
                LooksLikeJson(text))
            {
                // The masked JSON is stored back as a string, so the item keeps its type; text
                // that does not parse is returned unchanged by MaskJobPayloadCore.
                arr[i] = MaskJobPayloadCore(
                    text,
                    sensitiveKeys,
                    wholesaleKeys);
                continue;
            }

            MaskJobPayloadNode(item, sensitiveKeys, wholesaleKeys);
        }
    }

    /// <summary>
    /// Scalar değer → MaskMiddleOfString;
    /// object/array → alt ağaçtaki tüm değerler maskelenir.
    /// </summary>
    private void MaskLeafOrSubtree(
        JsonObject parent,
        string key,
        JsonNode value)
    {
        // A scalar of any type becomes a masked string, e.g. the number 42 is read as "42" and
        // replaced by its masked form, so the JSON type changes to string.
        if (value is JsonValue)
        {
            var text = GetSafeString(value);
            // Empty strings stay as they are.
            if (!string.IsNullOrEmpty(text))
            {
                parent[key] = text.MaskMiddleOfString();
            }

            return;
        }

        // No skip list is passed, so every scalar below the key is masked.
        MaskAllJsonProperties(value);
    }

    private static bool LooksLikeJson(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return false;
        }

        // Only the first non-space character is checked; the text may still fail to parse later.
        var trimmed = value.TrimStart();
        return trimmed.StartsWith('{') || trimmed.StartsWith('[');
    }

    /// <summary>
    /// Gets the effective list of properties to mask by combining base config with overrides
    /// </summary>
    private string[] GetEffectiveMaskedProperties(
        IEnumerable<string>? additionalMaskProperties, 
        IEnumerable<string>? excludeProperties)
    {
        // Get base configuration (cached)
        var maskedProperties = GetMaskedPropertyList();

        // Add additional properties
        IEnumerable<string> effectiveProperties = maskedProperties;
        if (additionalMaskProperties != null)
        {
            effectiveProperties = effectiveProperties.Concat(additionalMaskProperties);
        }

        // Distinct runs after the concat, so an added name that is already configured, in any
        // case, appears once.
        effectiveProperties = effectiveProperties.Where(p => !string.IsNullOrWhiteSpace(p)).Distinct(StringComparer.OrdinalIgnoreCase);

        // Remove excluded properties
        if (excludeProperties != null)
        {
            // An ICollection is used directly; other sequences are materialized once so the
            // per-name Contains check does not re-enumerate them.
            var excludeList = excludeProperties as ICollection<string> ?? excludeProperties.ToList();
            if (excludeList.Count > 0)
            {
                // Exclusions are applied last, so excluding a name also cancels it when it came in
                // additionalMaskProperties.
                effectiveProperties = effectiveProperties.Where(p => !excludeList.Contains(p, StringComparer.OrdinalIgnoreCase));
            }
        }

        // ToArray materializes the lazy query and leaves the shared cached list unchanged.
        return effectiveProperties.ToArray();
    }

    /// <summary>
    /// MaskAll modunda atlanacak property listesini LoggerSettings.MaskAllExcludePropertyList ile birleştirir.
    /// </summary>
    private string[]? MergeWithMaskAllExcludes(string[]? skipProperties)
    {
        // Read from CurrentValue on each call, so unlike the named-property cache this list
        // follows settings changes immediately.
        var maskAllExcludes = _loggerSettings.CurrentValue.MaskAllExcludePropertyList;
        if (maskAllExcludes == null || maskAllExcludes.Count == 0)
        {
            // Returns the caller's array as given, which may be null.
            return skipProperties;
        }

        if (skipProperties == null || skipProperties.Length == 0)
        {
            return maskAllExcludes.ToArray();
        }

        // When both lists are present, they are unioned with blank names removed and
        // case-insensitive duplicates dropped, e.g. ["id"] and ["ID","code"] give ["id","code"].
        return skipProperties
            .Concat(maskAllExcludes)
            .Where(p => !string.IsNullOrWhiteSpace(p))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToArray();
    }

    /// <summary>
    /// Düğümdeki tüm scalar değerleri MaskMiddleOfString ile maskeler.
    /// </summary>
    /// <param name="node">Kök düğüm (JsonObject/JsonArray/JsonValue)</param>
    /// <param name="skipProperties">maskeleme YAPILMAYACAK property adları (MaskAll exclude)</param>
    private JsonNode MaskAllJsonProperties(JsonNode node, string[]? skipProperties = null)
    {
        // Edits the node in place and returns it; a root that is a bare scalar matches neither
        // branch and is returned unmasked.
        if (node is JsonObject obj)
        {
            // Process all properties in the object
            var propertiesToProcess = new List<string>();
            
            foreach (var property in obj)
            {
                // Skip properties in the skip list
                if (skipProperties != null && skipProperties.Contains(property.Key, StringComparer.OrdinalIgnoreCase))
                {
                    // A skipped name leaves its whole subtree untouched, not only its own value.
                    continue;
                }
                
                // Check if this is a simple value (not object/array) - APPLY MaskMiddleOfString to any field
                if (property.Value is JsonValue)
                {
                    // Names are collected and assigned after the loop, so obj is not changed while
                    // it is being enumerated.
                    propertiesToProcess.Add(property.Key);
                }
                // For complex structures (objects/arrays), recursively process to mask nested simple values
                else if (property.Value != null)
                {
                    // The skip list is passed down, so a skipped name is honoured at any depth.
                    MaskAllJsonProperties(property.Value, skipProperties);
                }
            }

            // Apply MaskMiddleOfString to all simple value properties
            foreach (var propertyName in propertiesToProcess)
            {
                var propertyValue = obj[propertyName];
                if (propertyValue != null)
                {
                    var stringValue = GetSafeString(propertyValue);
                    // Empty strings are left alone; numbers and booleans become masked strings
                    // through GetSafeString.
                    if (!string.IsNullOrEmpty(stringValue))
                    {
                        obj[propertyName] = stringValue.MaskMiddleOfString();
                    }
                }
            }
        }
        else if (node is JsonArray array)
        {
            // Scalar items are masked as object values are; the others are processed recursively.
            for (var i = 0; i < array.Count; i++)
            {
                var item = array[i];
                // Array scalars are masked regardless of skipProperties, which only matches object
                // keys.
                if (item is JsonValue)
                {
                    var stringValue = GetSafeString(item);
                    if (!string.IsNullOrEmpty(stringValue))
                    {
                        array[i] = stringValue.MaskMiddleOfString();
                    }
                }
                else if (item != null)
                {
                    MaskAllJsonProperties(item, skipProperties);
                }
            }
        }

        return node;
    }

    /// <summary>
    /// Recursively masks JSON properties in nested structures
    /// </summary>
    private JsonNode MaskJsonProperties(JsonNode node, string[] propertiesToMask)
    {
        // Unlike MaskAllJsonProperties, only values under matching names change, and everything
        // else is walked.
        if (node is JsonObject obj)
        {
            // Process all properties in the object
            var propertiesToMaskFound = new List<string>();
            
            foreach (var property in obj)
            {
                // A matched key is not walked into; its value is masked as a whole.
                if (propertiesToMask.Contains(property.Key, StringComparer.OrdinalIgnoreCase))
                {
                    propertiesToMaskFound.Add(property.Key);
                }
                // Recursively process nested objects
                else if (property.Value != null)
                {
                    MaskJsonProperties(property.Value, propertiesToMask);
                }
            }

            // Mask the properties that need masking
            foreach (var propertyName in propertiesToMaskFound)
            {
                var propertyValue = obj[propertyName];
                if (propertyValue != null)
                {
                    var stringValue = GetSafeString(propertyValue);
                    if (!string.IsNullOrEmpty(stringValue))
                    {
                        // For an object or array value GetSafeString yields its JSON text, so the
                        // structure is replaced by one masked string, e.g.
                        // {"address":{"city":"X"}} turns address into a string.
                        obj[propertyName] = stringValue.MaskMiddleOfString();
                    }
                }
            }
        }
        else if (node is JsonArray array)
        {
            // Process all array elements recursively
            foreach (var item in array.Where(item => item != null))
            {
                // Array scalars have no key to match, so only objects and arrays nested in the
                // array can change.
                MaskJsonProperties(item!, propertiesToMask);
            }
        }

        return node;
    }

    /// <summary>
    /// Masks sensitive data in URL query strings
    /// </summary>
    public string MaskQueryStringSensitiveData(string queryString)
    {
        if (string.IsNullOrWhiteSpace(queryString))
        {
            return queryString;
        }

        try
        {
            // Maskelenecek property listesi GetMaskedPropertyList ile alınır
            // (LoggerSettings.MaskedPropertyList + default list).
            var propertiesToMask = GetMaskedPropertyList();

            // The list is empty only when the settings exclude every name.
            if (!propertiesToMask.Any())
            {
                return queryString;
            }

            // Only the cached configured list applies here, with no per-call additions or
            // exclusions.
            return MaskQueryStringParameters(queryString, propertiesToMask.ToArray());
        }
        catch
        {
        }

        return queryString;
    }

    /// <summary>
    /// Query string'deki tüm parametre değerlerini maskeler; skipParameters maskelenmez.
    /// </summary>
    public string MaskAllQueryStringData(string queryString, string[]? skipParameters = null)
    {
        if (string.IsNullOrWhiteSpace(queryString))
        {
            return queryString;
        }

        try
        {
            // A null mask list tells MaskQueryStringParameters to mask every parameter not in
            // skipParameters.
            return MaskQueryStringParameters(queryString, null, skipParameters);
        }
        catch
        {
            return queryString;
        }
    }

    /// <summary>
    /// Query string parametrelerini maskeler. parametersToMask=null → TÜM parametreler maskelenir.
    /// skipParameters: maskelenmez; null/boş → etkisiz.
    /// Parametre sırası ve ayraçlar (&amp;/=) korunur.
    /// </summary>
    private static string MaskQueryStringParameters(string queryString, string[]? parametersToMask, string[]? skipParameters = null)
    {
        string prefix = string.Empty;
        string queryContent;
        var questionMarkIndex = queryString.IndexOf('?');
        if (questionMarkIndex >= 0)
        {
            // Everything up to and including the first '?' is kept verbatim, e.g. "/api?x=1" gives
            // prefix "/api?" and content "x=1".
            prefix = queryString.Substring(0, questionMarkIndex + 1);
            queryContent = queryString.Substring(questionMarkIndex + 1);
        }
        else
        {
            queryContent = queryString;
        }

        if (string.IsNullOrEmpty(queryContent))
        {
            // A string ending in '?' has no parameters and is returned as given.
            return queryString;
        }

        var skipSet = skipParameters != null && skipParameters.Length > 0
            ? new HashSet<string>(skipParameters, StringComparer.OrdinalIgnoreCase)
            : null;
        var maskAll = parametersToMask == null;
        // Empty segments from "&&" or a trailing '&' are kept and rejoined, so the separators
        // survive.
        var parameters = queryContent.Split('&');
        var sb = new StringBuilder(queryString.Length);
        sb.Append(prefix);
        for (var i = 0; i < parameters.Length; i++)
        {
            if (i > 0)
            {
                sb.Append('&');
            }

            var equalsIndex = parameters[i].IndexOf('=');
            if (equalsIndex < 0)
            {
                // A segment without '=', such as a bare flag, has no value and is copied as it is.
                sb.Append(parameters[i]);
                continue;
            }

            // Only the first '=' splits, so "a=b=c" gives name "a" and value "b=c"; names are
            // compared as written, without URL decoding.
            var paramName = parameters[i].Substring(0, equalsIndex);
            var paramValue = parameters[i].Substring(equalsIndex + 1);

            if (skipSet != null && skipSet.Contains(paramName))
            {
                sb.Append(parameters[i]);
                continue;
            }

            var shouldMask = maskAll
                || parametersToMask!.Contains(paramName, StringComparer.OrdinalIgnoreCase);
            sb.Append(paramName);
            sb.Append('=');
            // Empty values stay empty; e.g. "?token=abc&page=2" with token listed keeps "page=2"
            // and writes token= followed by the masked abc.
            sb.Append(shouldMask && !string.IsNullOrEmpty(paramValue) ? paramValue.MaskMiddleOfString() : paramValue);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Safely extracts string value from JsonNode
    /// </summary>
    public static string GetSafeString(JsonNode? node)
    {
        if (node == null)
        {
            return string.Empty;
        }

        if (node is not JsonValue value)
        {
            // Objects and arrays return their JSON text.
            return node.ToString();
        }

        // A string value comes back raw without quotes; other scalars use ToString, e.g. 42 gives
        // "42".
        return value.TryGetValue<string>(out var s) ? s : value.ToString();
    }

    /// <summary>
    /// DefaultMaskedProperties ile LoggerSettings.MaskedPropertyList birleşimini,
    /// LoggerSettings.MaskedExcludePropertyList hariç olarak döner. Sonuç cache'lenir.
    /// </summary>
    public List<string> GetMaskedPropertyList()
    {
        // Fast path without the lock; the lock below is taken only while the cache is empty.
        if (_cachedMaskedProperties != null)
        {
            return _cachedMaskedProperties;
        }

        lock (_lockObject)
        {
            // Double-check pattern
            if (_cachedMaskedProperties != null)
            {
                // Another thread may have built the list while this one waited for the lock.
                return _cachedMaskedProperties;
            }

            // Built from the settings of whichever instance gets here first, and then shared by
            // all instances until OnChange clears it.
            var settings = _loggerSettings.CurrentValue;
            var settingsProperties = settings.MaskedPropertyList ?? [];
            // Settings names come first, so Distinct keeps their spelling when a default name
            // differs only in case.
            var allProperties = settingsProperties.Concat(DefaultMaskedProperties)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();

            // Apply exclusions
            var excludedProperties = settings.MaskedExcludePropertyList ?? [];
            // Exclusion is a whole-name, case-insensitive match, e.g. excluding "name" removes
            // "name" but keeps "fullName" and "firstname".
            _cachedMaskedProperties = allProperties
                .Where(item => !excludedProperties.Contains(item, StringComparer.OrdinalIgnoreCase))
                .ToList();

            // Callers receive the cached list itself, not a copy.
            return _cachedMaskedProperties;
        }
    }
}
