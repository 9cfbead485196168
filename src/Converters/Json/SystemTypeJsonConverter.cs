/*
 * Writes a Type as its assembly-qualified name and reads it back with Type.GetType. Names that
 * cannot be resolved yield null, and malformed names that throw are caught as null.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Core.Shared.Converters.Json;

public sealed class SystemTypeJsonConverter : JsonConverter<Type?>
{
    public override Type? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var value = reader.GetString();
        if (string.IsNullOrEmpty(value))
        {
            return null;
        }

        try
        {
            return Type.GetType(value);
        }
        catch
        {
            return null;
        }
    }

    public override void Write(Utf8JsonWriter writer, Type? value, JsonSerializerOptions options)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        // Falls back to FullName and then Name for types with no assembly-qualified name, such as
        // generic parameters; those shorter names may not resolve on read.
        writer.WriteStringValue(value.AssemblyQualifiedName ?? value.FullName ?? value.Name);
    }
}
