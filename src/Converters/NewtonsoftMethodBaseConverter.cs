/*
 * Stores a MethodBase as "declaringType|name|isConstructor", with the flag written as True or
 * False. It resolves back to a public constructor or to a method of that name.
 */
using System.Reflection;
using Newtonsoft.Json;

namespace Core.Shared.Converters;

public sealed class NewtonsoftMethodBaseConverter : JsonConverter<MethodBase?>
{
    public override MethodBase? ReadJson(JsonReader reader, Type objectType, MethodBase? existingValue, bool hasExistingValue, JsonSerializer serializer)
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
            var methodName = parts[1];
            // bool.Parse accepts the "True" or "False" text that the writer produces. Any other
            // text throws, and the catch returns null.
            var isConstructor = bool.Parse(parts[2]);

            if (declaringType == null)
            {
                return null;
            }

            if (isConstructor)
            {
                // All instance constructors share the name ".ctor", so the first public one is
                // returned rather than a particular overload.
                return declaringType.GetConstructors().FirstOrDefault(c => c.Name == methodName);
            }

            // Looking a method up by name alone throws for overloaded names, and the catch below
            // returns null.
            return declaringType.GetMethod(methodName);
        }
        catch { return null; }
    }

    public override void WriteJson(JsonWriter writer, MethodBase? value, JsonSerializer serializer)
    {
        if (value == null) { writer.WriteNull(); return; }
        
        var declaringTypeName = value.DeclaringType?.AssemblyQualifiedName ?? value.DeclaringType?.FullName ?? "Unknown";
        var isConstructor = value is ConstructorInfo;
        writer.WriteValue($"{declaringTypeName}|{value.Name}|{isConstructor}");
    }
}
