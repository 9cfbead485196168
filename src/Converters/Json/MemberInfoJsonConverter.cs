/*
 * Writes any MemberInfo as "type|name|kind", where kind is the MemberTypes enum name, and reads it
 * back by resolving the type and then looking up the member by kind. Any kind other than Property,
 * Method, Field, Constructor or Event reads as null. Parse or lookup failures return null instead
 * of throwing.
 */
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Core.Shared.Converters.Json;

public sealed class MemberInfoJsonConverter : JsonConverter<MemberInfo?>
{
    public override MemberInfo? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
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
            var memberName = parts[1];
            var memberType = parts[2];

            if (type == null)
            {
                return null;
            }

            // Lookups use the default public-only search. An overloaded method name makes
            // GetMethod throw AmbiguousMatchException, which the catch turns into null.
            return memberType switch
            {
                "Property" => type.GetProperty(memberName),
                "Method" => type.GetMethod(memberName),
                "Field" => type.GetField(memberName),
                "Constructor" => type.GetConstructors().FirstOrDefault(c => c.Name == memberName),
                "Event" => type.GetEvent(memberName),
                _ => null
            };
        }
        catch
        {
            return null;
        }
    }

    public override void Write(Utf8JsonWriter writer, MemberInfo? value, JsonSerializerOptions options)
    {
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        var typeStr = value.DeclaringType?.AssemblyQualifiedName ?? value.DeclaringType?.FullName ?? "Unknown";
        var memberType = value.MemberType.ToString();
        writer.WriteStringValue($"{typeStr}|{value.Name}|{memberType}");
    }
}
