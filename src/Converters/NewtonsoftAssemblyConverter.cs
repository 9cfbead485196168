using System.Reflection;
using Newtonsoft.Json;

namespace Core.Shared.Converters;

/// <summary>
/// Writes an assembly as its full display name and reads it back through Assembly.Load.
/// </summary>
public sealed class NewtonsoftAssemblyConverter : JsonConverter<Assembly?>
{
    public override Assembly? ReadJson(JsonReader reader, Type objectType, Assembly? existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        var str = reader.Value?.ToString();
        if (string.IsNullOrEmpty(str))
        {
            return null;
        }
        // Any load failure yields null instead of throwing.
        try { return Assembly.Load(str); } catch { return null; }
    }

    public override void WriteJson(JsonWriter writer, Assembly? value, JsonSerializer serializer)
    {
        if (value == null) { writer.WriteNull(); return; }
        // Falls back to the simple name, then to "Unknown".
        writer.WriteValue(value.FullName ?? value.GetName().Name ?? "Unknown");
    }
}
