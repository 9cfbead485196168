/*
 * Writes a PropertyInfo as "declaringType|propertyName" and reads it back through Type.GetType and
 * GetProperty. Empty input, a wrong part count, an unresolved type or an unknown property gives
 * null.
 */
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Core.Shared.Converters.Json;

public sealed class PropertyInfoJsonConverter : JsonConverter<PropertyInfo?>
{
    public override PropertyInfo? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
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
            // GetProperty searches public properties only, and overloaded indexers named "Item"
            // throw AmbiguousMatchException, which the catch turns into null.
            return type?.GetProperty(parts[1]);
        }
        catch
        {
            return null;
        }
    }

    public override void Write(Utf8JsonWriter writer, PropertyInfo? value, JsonSerializerOptions options)
    {
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        var typeStr = value.DeclaringType?.AssemblyQualifiedName ?? value.DeclaringType?.FullName ?? "Unknown";
        writer.WriteStringValue($"{typeStr}|{value.Name}");
    }
}
