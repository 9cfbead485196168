/*
 * Converts a dictionary keyed by an enum to and from a JSON object whose property names are the
 * enum names, using System.Text.Json. Each value goes through the serializer with the same
 * options, so converters registered for TValue still apply.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Core.Shared.Converters;

public class EnumDictionaryConverter<TKey, TValue> : JsonConverter<Dictionary<TKey, TValue>> where TKey : struct, Enum
{
    public override Dictionary<TKey, TValue> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var result = new Dictionary<TKey, TValue>();
        var jsonObject = JsonElement.ParseValue(ref reader);

        foreach (var property in jsonObject.EnumerateObject())
        {
            // Names that do not parse as a TKey are dropped without error, and numeric text such
            // as "2" also parses. A later property that parses to the same key overwrites the
            // earlier one.
            if (Enum.TryParse(property.Name, out TKey key))
            {
                var value = JsonSerializer.Deserialize<TValue>(property.Value.GetRawText(), options);
                result[key] = value!;
            }
        }

        return result;
    }

    public override void Write(Utf8JsonWriter writer, Dictionary<TKey, TValue> value, JsonSerializerOptions options)
    {
        writer.WriteStartObject();
        foreach (var kvp in value)
        {
            writer.WritePropertyName(kvp.Key.ToString());
            JsonSerializer.Serialize(writer, kvp.Value, options);
        }
        writer.WriteEndObject();
    }
}
