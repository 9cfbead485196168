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
            // The cast assumes the member is a property; a field member that is not writable would
            // throw here.
            property.Writable = ((PropertyInfo)member).GetSetMethod(true) != null;
        }

        return property;
    }
}

// Custom converter for classes with private [JsonProperty] setters
public class PrivateSetterConverter<T> : JsonConverter
{
    public override bool CanConvert(Type objectType) =>
        typeof(T).IsAssignableFrom(objectType);

    public override object ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        var jObject = Newtonsoft.Json.Linq.JObject.Load(reader);
        
        // An existing instance is filled in place instead of being replaced.
        var instance = existingValue ?? Activator.CreateInstance(objectType, true);
        serializer.Populate(jObject.CreateReader(), instance!);
        
        return instance!;
    }

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer) => 
        throw new NotSupportedException("Writing is not supported by this converter.");
}
