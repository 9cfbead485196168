/*
 * Writes an Entity Framework Core change-tracking entry as a small summary object. The object
 * holds the entity's CLR type name, its state and, when an entity is present, its primary-key
 * values as strings. Reading skips the token and returns null.
 */
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Newtonsoft.Json;

namespace Core.Shared.Converters;

public sealed class NewtonsoftEntityEntryConverter : JsonConverter<EntityEntry?>
{
    public override EntityEntry? ReadJson(JsonReader reader, Type objectType, EntityEntry? existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        // EntityEntry cannot be deserialized
        reader.Skip();
        return null;
    }

    public override void WriteJson(JsonWriter writer, EntityEntry? value, JsonSerializer serializer)
    {
        if (value == null)
        {
            writer.WriteNull();
            return;
        }

        writer.WriteStartObject();
        writer.WritePropertyName("entityType");
        writer.WriteValue(value.Entity?.GetType()?.Name ?? "Unknown");
        writer.WritePropertyName("state");
        writer.WriteValue(value.State.ToString());
        if (value.Entity != null)
        {
            writer.WritePropertyName("keys");
            writer.WriteStartObject();
            // All key values are collected before any is written. If reading them throws, nothing
            // partial is written and "keys" stays an empty object, so the JSON stays balanced. A
            // null key value is written as the string "null".
            try 
            {
                var keyValues = value.Properties
                    .Where(p => p.Metadata.IsPrimaryKey())
                    .ToDictionary(
                        p => p.Metadata.Name,
                        p => p.CurrentValue?.ToString() ?? "null");
                foreach (var kv in keyValues)
                {
                    writer.WritePropertyName(kv.Key);
                    writer.WriteValue(kv.Value);
                }
            }
            catch { /* If key extraction fails, skip */ }
            // The keys object is closed even when extraction failed, because the catch above
            // swallows the error.
            writer.WriteEndObject();
        }
        writer.WriteEndObject();
    }
}
