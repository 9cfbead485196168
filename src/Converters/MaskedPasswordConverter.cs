/*
 * Masks string values while Newtonsoft.Json writes them, whenever the current property path
 * matches a configured name. The names come from the constructor's explicit list or, if that is
 * null, from LoggerSettings.MaskedPropertyList, which is read on every write so configuration
 * changes apply at once. Reading always returns null.
 */
using Core.Shared.Logger;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;

namespace Core.Shared.Converters;

public class MaskedPasswordConverter : JsonConverter
{
    private IOptionsMonitor<LoggerSettings>? _loggerSettings { get; set; }
    private IEnumerable<string>? _propertyNames { get; set; }

    public MaskedPasswordConverter(IOptionsMonitor<LoggerSettings>? loggerSettings)
    {
        _loggerSettings = loggerSettings;
    }
    
    public MaskedPasswordConverter(IEnumerable<string>? propertyNames)
    {
        _propertyNames = propertyNames;
    }

    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(string);
    }

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        return null;
    }

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        // Explicit names take precedence over the logger settings. With neither, the value is
        // written unchanged.
        var propertyNames = _propertyNames ?? _loggerSettings?.CurrentValue.MaskedPropertyList;
        if (propertyNames is null)
        {
            writer.WriteValue(value);
            return;
        }

        foreach (var property in propertyNames)
        {
            // A name matches when it equals the whole writer path, or when the last dotted segment
            // of the path starts with it, ignoring case in both checks. For example, the name
            // "pass" matches the path "user.password".
            var lastPath = writer.Path.Split(".").LastOrDefault();
            
            if (writer.Path.Equals(property, StringComparison.InvariantCultureIgnoreCase))
            {
                value = GetValue(value);
            }
            else if(lastPath is not null && lastPath.StartsWith(property, StringComparison.InvariantCultureIgnoreCase))
            {
                value = GetValue(value);
            }
        }
        
        writer.WriteValue(value);
    }

    private static object? GetValue(object? value)
    {
        // Text shorter than 4 characters is replaced entirely by a fixed marker, so short secrets
        // do not show most of their characters.
        if (value != null && $"{value}".Length < 4)
        {
            return "***REDACTED***";
        }
        
        // Text longer than 100 characters is also replaced entirely by the marker.
        if (value != null && $"{value}".Length > 100)
        {
            return "***REDACTED***";
        }
        
        if (value != null)
        {
            var type = value.GetType();
            var original = value.ToString();
            // Otherwise the first and last characters stay visible and the rest become asterisks.
            // For "secret", which has 6 characters, maskedCount is 6 - 2 = 4, giving "s****t".
            int exposeCount = 1;
            int maskedCount = (original ?? "").Length - 2 * exposeCount;
            string exposedBeginning = (original ?? "").Substring(0, exposeCount);
            string masked = new string('*', maskedCount);
            string exposedEnding = (original ?? "").Substring((original ?? "").Length - exposeCount);
            
            value = Convert.ChangeType(exposedBeginning + masked + exposedEnding, type);
        }
        
        return value;
    }
}
