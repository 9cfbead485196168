/*
 * Writes a MethodInfo as "declaringType|methodName" and reads it back through Type.GetType and
 * GetMethod. Empty input, a wrong part count, an unresolved type or an unknown method gives null.
 */
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Core.Shared.Converters.Json;

public sealed class MethodInfoJsonConverter : JsonConverter<MethodInfo?>
{
    public override MethodInfo? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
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
            // Only the name is stored, so an overloaded method makes GetMethod throw
            // AmbiguousMatchException, caught below as null; non-public methods are not found.
            return type?.GetMethod(parts[1]);
        }
        catch
        {
            return null;
        }
    }

    public override void Write(Utf8JsonWriter writer, MethodInfo? value, JsonSerializerOptions options)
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
