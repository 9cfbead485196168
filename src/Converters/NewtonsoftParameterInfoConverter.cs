/*
 * Stores a ParameterInfo as "declaringType|memberName|parameterName|position". Reading finds the
 * member as a method, then picks the parameter whose name and position both match.
 */
using System.Reflection;
using Newtonsoft.Json;

namespace Core.Shared.Converters;

public sealed class NewtonsoftParameterInfoConverter : JsonConverter<ParameterInfo?>
{
    public override ParameterInfo? ReadJson(JsonReader reader, Type objectType, ParameterInfo? existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        var str = reader.Value?.ToString();
        if (string.IsNullOrEmpty(str))
        {
            return null;
        }
        try
        {
            var parts = str.Split('|');
            if (parts.Length != 4)
            {
                return null;
            }

            var declaringType = Type.GetType(parts[0]);
            var methodName = parts[1];
            var parameterName = parts[2];
            // A non-numeric position makes int.Parse throw, and the catch returns null.
            var position = int.Parse(parts[3]);

            if (declaringType == null)
            {
                return null;
            }

            // The member is looked up only as a public method by name. A constructor parameter
            // (member ".ctor") therefore reads back as null, and so does a parameter of an
            // overloaded method, through the catch.
            var method = declaringType.GetMethod(methodName);
            return method?.GetParameters().FirstOrDefault(p => p.Name == parameterName && p.Position == position);
        }
        catch { return null; }
    }

    public override void WriteJson(JsonWriter writer, ParameterInfo? value, JsonSerializer serializer)
    {
        if (value == null) { writer.WriteNull(); return; }
        
        // Type and method names come from the parameter's Member. When that is missing, "Unknown"
        // is written and cannot be resolved.
        var declaringTypeName = value.Member?.DeclaringType?.AssemblyQualifiedName ?? value.Member?.DeclaringType?.FullName ?? "Unknown";
        var methodName = value.Member?.Name ?? "Unknown";
        writer.WriteValue($"{declaringTypeName}|{methodName}|{value.Name}|{value.Position}");
    }
}
