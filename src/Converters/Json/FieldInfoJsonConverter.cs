/*
 * Writes a FieldInfo as "declaringType|fieldName" and reads it back by resolving the type with
 * Type.GetType and the field with GetField. Empty input, a wrong part count, an unresolved type or
 * an unknown field gives null, as does any exception.
 */
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Core.Shared.Converters.Json;

public sealed class FieldInfoJsonConverter : JsonConverter<FieldInfo?>
{
    public override FieldInfo? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var value = reader.GetString();
        if (string.IsNullOrEmpty(value))
        {
            return null;
        }

        try
        {
            var parts = value.Split('|');
            if (parts.Length != 2)
            {
                return null;
            }

            var type = Type.GetType(parts[0]);
            // GetField without binding flags finds only public fields, so a non-public field
            // written here reads back as null.
            return type?.GetField(parts[1]);
        }
        catch
        {
            return null;
        }
    }

    public override void Write(Utf8JsonWriter writer, FieldInfo? value, JsonSerializerOptions options)
    {
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        // The assembly-qualified name lets Type.GetType load the type from any assembly; the
        // "Unknown" fallback never resolves on read.
        var typeStr = value.DeclaringType?.AssemblyQualifiedName ?? value.DeclaringType?.FullName ?? "Unknown";
        writer.WriteStringValue($"{typeStr}|{value.Name}");
    }
}
