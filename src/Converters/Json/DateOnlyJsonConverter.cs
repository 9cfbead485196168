using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

namespace Core.Shared.Converters.Json;

// If the JSON value was a DateTime like "2016-09-25T00:00:00Z", the default JsonSerializerOptions fails to deserialize it as a DateOnly.
public class DateOnlyJsonConverter : JsonConverter<DateOnly>
{
    public override DateOnly Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var stringValue = reader.GetString();

        if (stringValue is null)
        {
            // A JSON null becomes default(DateOnly), which is 0001-01-01.
            return default(DateOnly);
        }

        // Full ISO date-times are accepted and only their date part is kept.
        if (reader.TryGetDateTime(out var dateTime))
        {
            return DateOnly.FromDateTime(dateTime);
        }

        // Reads a leading yyyy-MM-dd followed by 'T', whitespace or end of text; for example
        // "2016-09-25 10:00" gives 2016-09-25.
        var datePattern = new Regex("^(\\d\\d\\d\\d)-(\\d\\d)-(\\d\\d)(T|\\s|\\z)");
        var match = datePattern.Match(stringValue);

        if (!match.Success)
        {
            return default(DateOnly);
        }

        var year = int.Parse(match.Groups[1].Value);
        var month = int.Parse(match.Groups[2].Value);
        var day = int.Parse(match.Groups[3].Value);

        // Values that match the pattern but are out of range, such as month 13, throw here.
        return new DateOnly(year, month, day);
    }

    public override void Write(Utf8JsonWriter writer, DateOnly value, JsonSerializerOptions options) =>
        writer.WriteStringValue(value.ToString("yyyy-MM-dd"));
}
