/*
 * Stores a PropertyInfo as "declaringType|propertyName" and resolves it with Type.GetType and
 * GetProperty.
 */
using System.Reflection;
using Newtonsoft.Json;

namespace Core.Shared.Converters;

public sealed class NewtonsoftPropertyInfoConverter : JsonConverter<PropertyInfo?>
{
    public override PropertyInfo? ReadJson(JsonReader reader, Type objectType, PropertyInfo? existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        var str = reader.Value?.ToString();
        if (string.IsNullOrEmpty(str))
        {
            return null;
        }
        try
        {
            var parts = str.Split('|');
            // Anything but exactly two '|'-separated parts reads as null.
            if (parts.Length != 2)
            {
                return null;
            }

            var declaringType = Type.GetType(parts[0]);
            // GetProperty(string) sees public properties only. It throws AmbiguousMatchException
            // when several share the name, such as overloaded indexers, and the catch turns that
            // into null.
            return declaringType?.GetProperty(parts[1]);
        }
        catch { return null; }
    }

    public override void WriteJson(JsonWriter writer, PropertyInfo? value, JsonSerializer serializer)
    {
        if (value == null) { writer.WriteNull(); return; }
        var declaringTypeName = value.DeclaringType?.AssemblyQualifiedName ?? value.DeclaringType?.FullName ?? "Unknown";
        writer.WriteValue($"{declaringTypeName}|{value.Name}");
    }
}
