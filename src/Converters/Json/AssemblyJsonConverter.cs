using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Core.Shared.Converters.Json;

/// <summary>
/// Writes the full display name but reads it back as a file path through LoadFrom, so reading fails
/// and returns null unless the value is a path.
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
        
        try { return Assembly.LoadFrom(str); } catch { return null; }
    }

    public override void Write(Utf8JsonWriter writer, Assembly? value, JsonSerializerOptions options)
    {
        if (value == null) { writer.WriteNullValue(); return; }
        writer.WriteStringValue(value.FullName ?? value.GetName().Name ?? "Unknown");
    }
}
