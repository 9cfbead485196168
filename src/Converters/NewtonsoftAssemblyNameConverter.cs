/*
 * Newtonsoft.Json converter that stores an AssemblyName as its display-name string and rebuilds it
 * with the AssemblyName constructor. Null or empty tokens and names that fail to parse read back
 * as null, and a null name is written as JSON null.
 */
using System.Reflection;
using Newtonsoft.Json;

namespace Core.Shared.Converters;

public sealed class NewtonsoftAssemblyNameConverter : JsonConverter<AssemblyName?>
{
    public override AssemblyName? ReadJson(JsonReader reader, Type objectType, AssemblyName? existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        var str = reader.Value?.ToString();
        if (string.IsNullOrEmpty(str))
        {
            return null;
        }
        try { return new AssemblyName(str); } catch { return null; }
    }

    public override void WriteJson(JsonWriter writer, AssemblyName? value, JsonSerializer serializer)
    {
        if (value == null) { writer.WriteNull(); return; }
        writer.WriteValue(value.FullName ?? value.Name ?? "Unknown");
    }
}
