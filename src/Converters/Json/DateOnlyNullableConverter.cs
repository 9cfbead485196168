/*
 * Converts nullable DateOnly values to and from JSON. Reading first tries an ISO 8601 date-time
 * token, then takes the leading year-month-day digits of a string. Writing emits yyyy-MM-dd or
 * JSON null.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

namespace Core.Shared.Converters.Json;

public class DateOnlyNullableConverter : JsonConverter<DateOnly?>
{
    public override DateOnly? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TryGetDateTime(out var dt))
        {
            return DateOnly.FromDateTime(dt);
        }

        var str = reader.GetString();
        if (str == null)
        {
            return null;
        }

        // The date must be followed by T, whitespace or the end of the string, so any trailing
        // time part is accepted and dropped.
        var match = new Regex("^(\\d\\d\\d\\d)-(\\d\\d)-(\\d\\d)(T|\\s|\\z)").Match(str);
        // A string that does not match gives default(DateOnly), the minimum date, not null.
        return match.Success ? new DateOnly(int.Parse(match.Groups[1].Value), int.Parse(match.Groups[2].Value), int.Parse(match.Groups[3].Value)) : default(DateOnly);
    }

    public override void Write(Utf8JsonWriter writer, DateOnly? value, JsonSerializerOptions options)
    {
        var str = value.HasValue ? value.Value.ToString("yyyy-MM-dd") : null;
        writer.WriteStringValue(str);
    }
}
