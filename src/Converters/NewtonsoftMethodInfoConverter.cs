/*
 * Stores a MethodInfo as "declaringType|methodName" and reads it back with Type.GetType and
 * GetMethod by name. No parameter signature is kept.
 */
using System.Reflection;
using Newtonsoft.Json;

namespace Core.Shared.Converters;

public sealed class NewtonsoftMethodInfoConverter : JsonConverter<MethodInfo?>
{
    public override MethodInfo? ReadJson(JsonReader reader, Type objectType, MethodInfo? existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        var str = reader.Value?.ToString();
        if (string.IsNullOrEmpty(str))
        {
            return null;
        }
        try
        {
            var parts = str.Split('|');
            if (parts.Length != 2)
            {
                return null;
            }
            
            var declaringType = Type.GetType(parts[0]);
            // GetMethod(string) finds public methods only, giving null otherwise. It throws
            // AmbiguousMatchException when the name is overloaded, which the catch also turns into
            // null.
            return declaringType?.GetMethod(parts[1]);
        }
        catch { return null; }
    }

    public override void WriteJson(JsonWriter writer, MethodInfo? value, JsonSerializer serializer)
    {
        if (value == null) { writer.WriteNull(); return; }
        // The assembly-qualified name is preferred because Type.GetType resolves a bare full name
        // only in the calling assembly and the core library.
        var declaringTypeName = value.DeclaringType?.AssemblyQualifiedName ?? value.DeclaringType?.FullName ?? "Unknown";
        writer.WriteValue($"{declaringTypeName}|{value.Name}");
    }
}
