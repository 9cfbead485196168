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
            // Guid and Guid? members only; object-typed members keep their own values.
            return (Nullable.GetUnderlyingType(objectType) ?? objectType) == typeof(Guid);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            try
            {
                // Any read failure, such as a malformed string, yields Guid.Empty instead of an
                // exception. The value is parsed here, since the serializer would pick this
                // converter again for Guid.
                return Guid.Parse(reader.Value?.ToString()!);
            }
            catch
            {
                return Guid.Empty;
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value);
        }
    }
}
