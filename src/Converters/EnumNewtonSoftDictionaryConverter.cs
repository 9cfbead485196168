/*
 * Reads a JSON object into a Dictionary<TKey, TValue> by parsing each property name as an enum,
 * and writes each key with its ToString name, using Newtonsoft.Json. CanConvert accepts
 * Dictionary<TKey, TValue> and any type derived from it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Core.Shared.Converters;

public class EnumNewtonSoftDictionaryConverter<TKey, TValue> : JsonConverter where TKey : struct, Enum
{
    public override bool CanConvert(Type objectType)
    {
        return typeof(Dictionary<TKey, TValue>).IsAssignableFrom(objectType);
    }

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        // A JSON null yields null rather than an empty dictionary.
        if (reader.TokenType == JsonToken.Null)
        {
            return null;
        }

        var obj = JObject.Load(reader);
        var dict = new Dictionary<TKey, TValue>();

        foreach (var prop in obj.Properties())
        {
            // Names that are not valid TKey values are skipped, and duplicate keys keep the last
            // value read.
            if (Enum.TryParse(prop.Name, out TKey key))
            {
                var value = prop.Value.ToObject<TValue>(serializer);
                dict[key] = value!;
            }
        }

        return dict;
    }

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        // The cast relies on CanConvert having limited this converter to Dictionary<TKey, TValue>
        // types.
        var dict = (Dictionary<TKey, TValue>)value!;
        writer.WriteStartObject();
        foreach (var kvp in dict)
        {
            writer.WritePropertyName(kvp.Key.ToString());
            serializer.Serialize(writer, kvp.Value);
        }
        writer.WriteEndObject();
    }
}
