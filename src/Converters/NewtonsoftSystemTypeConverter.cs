/*
 * Writes a Type as its assembly-qualified name, falling back to the full and then the simple name.
 * Reads it back with Type.GetType, giving null for empty input, unresolved names or lookup errors.
 */
using Newtonsoft.Json;

namespace Core.Shared.Converters;

public sealed class NewtonsoftSystemTypeConverter : JsonConverter<Type?>
{
    public override Type? ReadJson(JsonReader reader, Type objectType, Type? existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        var str = reader.Value?.ToString();
        if (string.IsNullOrEmpty(str)) return null;
        try { return Type.GetType(str); } catch { return null; }
    }

    public override void WriteJson(JsonWriter writer, Type? value, JsonSerializer serializer)
    {
        if (value == null) { writer.WriteNull(); return; }
        // Generic type parameters have neither an assembly-qualified nor a full name, so only
        // their simple name is written.
        writer.WriteValue(value.AssemblyQualifiedName ?? value.FullName ?? value.Name);
    }
}
