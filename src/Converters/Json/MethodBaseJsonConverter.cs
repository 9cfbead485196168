/*
 * Writes a MethodBase as "type|name|isConstructor" and reads it back as either a constructor or a
 * method of the resolved type. Missing parts, an unresolved type or any exception gives null.
 */
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Core.Shared.Converters.Json;

public sealed class MethodBaseJsonConverter : JsonConverter<MethodBase?>
{
    public override MethodBase? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var value = reader.GetString();
        if (string.IsNullOrEmpty(value))
        {
            return null;
        }

        try
        {
            var parts = value.Split('|');
            if (parts.Length != 3)
            {
                return null;
            }

            var type = Type.GetType(parts[0]);
            var methodName = parts[1];
            // Write emits "True" or "False"; bool.Parse accepts either case, and any other text
            // throws and is caught as null.
            var isConstructor = bool.Parse(parts[2]);

            if (type == null)
            {
                return null;
            }

            // Every constructor shares the name ".ctor", so the first public constructor is
            // returned. GetMethod searches public methods only and throws on overloaded names,
            // which becomes null.
            return isConstructor
                ? type.GetConstructors().FirstOrDefault(c => c.Name == methodName)
                : type.GetMethod(methodName);
        }
        catch
        {
            return null;
        }
    }

    public override void Write(Utf8JsonWriter writer, MethodBase? value, JsonSerializerOptions options)
    {
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        var typeStr = value.DeclaringType?.AssemblyQualifiedName ?? value.DeclaringType?.FullName ?? "Unknown";
        var isConstructor = value is ConstructorInfo;
        writer.WriteStringValue($"{typeStr}|{value.Name}|{isConstructor}");
    }
}
