/*
 * Round-trips an Assembly reference through System.Text.Json as a single string.
 */
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Core.Shared.Converters.Json;

/// <summary>
/// Writes the full display name and reads it back through Assembly.Load.
/// </summary>
public sealed class AssemblyJsonConverter : JsonConverter<Assembly?>
{
    public override Assembly? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var str = reader.GetString();
        
        if (string.IsNullOrEmpty(str))
        {
            return null;
        }
        
        // A null or empty string yields null, and so does any load failure, such as a name that
        // cannot be resolved.
        try { return Assembly.Load(str); } catch { return null; }
    }

    public override void Write(Utf8JsonWriter writer, Assembly? value, JsonSerializerOptions options)
    {
        if (value == null) { writer.WriteNullValue(); return; }
        // FullName is tried first, then the short name, then the literal "Unknown", which will not
        // load back.
        writer.WriteStringValue(value.FullName ?? value.GetName().Name ?? "Unknown");
    }
}
