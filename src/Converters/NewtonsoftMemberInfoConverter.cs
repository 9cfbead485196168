/*
 * Stores any MemberInfo as "declaringType|memberName|memberKind", where the kind is the
 * MemberTypes name. On reading, the kind selects the matching reflection lookup on the declaring
 * type.
 */
using System.Reflection;
using Newtonsoft.Json;

namespace Core.Shared.Converters;

public sealed class NewtonsoftMemberInfoConverter : JsonConverter<MemberInfo?>
{
    public override MemberInfo? ReadJson(JsonReader reader, Type objectType, MemberInfo? existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        var str = reader.Value?.ToString();
        if (string.IsNullOrEmpty(str))
        {
            return null;
        }
        try
        {
            var parts = str.Split('|');
            if (parts.Length != 3)
            {
                return null;
            }

            var declaringType = Type.GetType(parts[0]);
            var memberName = parts[1];
            var memberType = parts[2];

            if (declaringType == null)
            {
                return null;
            }

            // Only Property, Method, Field, Constructor and Event are looked up, and any other
            // kind gives null. GetMethod or GetProperty by name alone throws
            // AmbiguousMatchException for overloaded names, and the catch turns that into null.
            return memberType switch
            {
                "Property" => declaringType.GetProperty(memberName),
                "Method" => declaringType.GetMethod(memberName),
                "Field" => declaringType.GetField(memberName),
                "Constructor" => declaringType.GetConstructors().FirstOrDefault(c => c.Name == memberName),
                "Event" => declaringType.GetEvent(memberName),
                _ => null
            };
        }
        catch { return null; }
    }

    public override void WriteJson(JsonWriter writer, MemberInfo? value, JsonSerializer serializer)
    {
        if (value == null) { writer.WriteNull(); return; }
        
        var declaringTypeName = value.DeclaringType?.AssemblyQualifiedName ?? value.DeclaringType?.FullName ?? "Unknown";
        var memberType = value.MemberType.ToString();
        writer.WriteValue($"{declaringTypeName}|{value.Name}|{memberType}");
    }
}
