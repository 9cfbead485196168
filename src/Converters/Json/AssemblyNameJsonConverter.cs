/*
 * Stores an AssemblyName as its display-name string with System.Text.Json and rebuilds it with the
 * AssemblyName constructor. Null, empty or unparsable strings read back as null.
 */
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Core.Shared.Converters.Json;

public sealed class AssemblyNameJsonConverter : JsonConverter<AssemblyName?>
{
    public override AssemblyName? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var str = reader.GetString();
        if (string.IsNullOrEmpty(str))
        {
            return null;
        }
        try { return new AssemblyName(str); } catch { return null; }
    }

    public override void Write(Utf8JsonWriter writer, AssemblyName? value, JsonSerializerOptions options)
    {
        if (value == null) { writer.WriteNullValue(); return; }
        // The "Unknown" fallback parses back as an AssemblyName with that simple name, not as
        // null.
        writer.WriteStringValue(value.FullName ?? value.Name ?? "Unknown");
    }
}
