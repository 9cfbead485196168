/*
 * Writes an EF Core EntityEntry as a small object holding the entity's type name, its state and a
 * nested "keys" object of primary-key values. Reading skips the value and always returns null, so
 * entries do not survive a round trip.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.EntityFrameworkCore.ChangeTracking;

namespace Core.Shared.Converters.Json;

// Serialize only minimal, safe info (entity type, state + primary key values) to avoid cycles
public sealed class EntityEntryJsonConverter : JsonConverter<EntityEntry>
{
    public override EntityEntry? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Skip consumes the whole value, nested objects included, so the reader ends at the right
        // token.
        reader.Skip();
        return null;
    }

    public override void Write(Utf8JsonWriter writer, EntityEntry? value, JsonSerializerOptions options)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();

        writer.WriteString("entityType", value.Entity?.GetType()?.Name ?? "Unknown");
        writer.WriteString("state", value.State.ToString());

        if (value.Entity != null)
        {
            writer.WritePropertyName("keys");
            writer.WriteStartObject();
            try
            {
                // A composite key writes one property per key column; null key values become the
                // text "null".
                var keyProperties = value.Properties
                    .Where(p => p.Metadata.IsPrimaryKey())
                    .ToDictionary(p => p.Metadata.Name, p => p.CurrentValue?.ToString() ?? "null");
                
                foreach (var prop in keyProperties)
                {
                    writer.WriteString(prop.Key, prop.Value);
                }
            }
            catch
            {
                // Ignore key reading errors
            }
            // This sits outside the try so the "keys" object is always closed and the JSON stays
            // well formed even when key reading fails.
            writer.WriteEndObject();
        }

        writer.WriteEndObject();
    }
}
