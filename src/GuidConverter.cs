using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using Core.Shared.Extensions;

namespace Core.Shared
{
    public class GuidConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Also true for object, since a Guid can be assigned to object, so object-typed
            // members pass through this converter.
            return objectType.IsAssignableFrom(typeof(Guid));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            try
            {
                // Any read failure, such as a malformed string, yields Guid.Empty instead of an
                // exception.
                return serializer.Deserialize<Guid>(reader);
            }
            catch
            {
                return Guid.Empty;
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }
}
