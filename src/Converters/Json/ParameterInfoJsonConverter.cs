/*
 * Writes a ParameterInfo as "type|member|parameterName|position" and reads it back by finding the
 * method by name and then the parameter matching both name and position. Any parse or lookup
 * failure returns null.
 */
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Core.Shared.Converters.Json;

public sealed class ParameterInfoJsonConverter : JsonConverter<ParameterInfo?>
{
    public override ParameterInfo? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var value = reader.GetString();
        if (string.IsNullOrEmpty(value))
        {
            return null;
        }

        try
        {
            var parts = value.Split('|');
            if (parts.Length != 4)
            {
                return null;
            }

            var type = Type.GetType(parts[0]);
            var methodName = parts[1];
            var parameterName = parts[2];
            // Position is zero-based, so the first parameter is stored as 0; non-numeric text
            // throws here and is caught as null.
            var position = int.Parse(parts[3]);

            if (type == null)
            {
                return null;
            }

            // Lookup goes through GetMethod only, so constructor parameters (member ".ctor")
            // resolve to null, and an overloaded name throws and is caught.
            var method = type.GetMethod(methodName);
            return method?.GetParameters().FirstOrDefault(p => p.Name == parameterName && p.Position == position);
        }
        catch
        {
            return null;
        }
    }

    public override void Write(Utf8JsonWriter writer, ParameterInfo? value, JsonSerializerOptions options)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        // The declaring type comes from the owning member, so this uses Member and not the
        // parameter itself.
        var typeStr = value.Member?.DeclaringType?.AssemblyQualifiedName ?? value.Member?.DeclaringType?.FullName ?? "Unknown";
        var methodName = value.Member?.Name ?? "Unknown";
        
        writer.WriteStringValue($"{typeStr}|{methodName}|{value.Name}|{value.Position}");
    }
}
