/*
 * Stores a FieldInfo as "declaringType|fieldName", using the declaring type's assembly-qualified
 * name, and resolves it back with Type.GetType and GetField.
 */
using System.Reflection;
using Newtonsoft.Json;

namespace Core.Shared.Converters;

public sealed class NewtonsoftFieldInfoConverter : JsonConverter<FieldInfo?>
{
    public override FieldInfo? ReadJson(JsonReader reader, Type objectType, FieldInfo? existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        var str = reader.Value?.ToString();
        if (string.IsNullOrEmpty(str))
        {
            return null;
        }
        try
        {
            var parts = str.Split('|');
            // Any string without exactly one '|' reads as null.
            if (parts.Length != 2)
            {
                return null;
            }
            var declaringType = Type.GetType(parts[0]);
            // GetField with only a name finds public fields only, so a non-public field that was
            // written reads back as null.
            return declaringType?.GetField(parts[1]);
        }
        catch { return null; }
    }

    public override void WriteJson(JsonWriter writer, FieldInfo? value, JsonSerializer serializer)
    {
        if (value == null) { writer.WriteNull(); return; }
        // When there is no declaring type, "Unknown" is written, and it will not resolve on
        // reading.
        var declaringTypeName = value.DeclaringType?.AssemblyQualifiedName ?? value.DeclaringType?.FullName ?? "Unknown";
        writer.WriteValue($"{declaringTypeName}|{value.Name}");
    }
}
