using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Core.Shared.Converters;

/// <summary>
/// Contract resolver that lets Newtonsoft set properties whose setters are not public.
/// </summary>
public class PrivatePropertyConverter : DefaultContractResolver
{
    protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
    {
        var property = base.CreateProperty(member, memberSerialization);

        if (!property.Writable)
        {
            // Only a property can have a non-public setter; a read-only field stays not writable.
            property.Writable = (member as PropertyInfo)?.GetSetMethod(true) != null;
        }

        return property;
    }
}

// Custom converter for classes with private [JsonProperty] setters
public class PrivateSetterConverter<T> : JsonConverter
{
    public override bool CanConvert(Type objectType) =>
        typeof(T).IsAssignableFrom(objectType);

    // Writing is left to the serializer's own handling.
    public override bool CanWrite => false;

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
        {
            return null;
        }

        var jObject = Newtonsoft.Json.Linq.JObject.Load(reader);
        
        // An existing instance is filled in place instead of being replaced.
        var instance = existingValue ?? Activator.CreateInstance(objectType, true);
        serializer.Populate(jObject.CreateReader(), instance!);
        
        return instance!;
    }

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer) => 
        throw new NotSupportedException("Writing is not supported by this converter.");
}
