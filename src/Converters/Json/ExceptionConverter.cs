using System.Text.Json;
using System.Text.Json.Serialization;

namespace Core.Shared.Converters.Json;

/// <summary>
/// Write-only; nested exceptions are written recursively under "inner" inside a wrapping
/// "actorException" property.
/// </summary>
public sealed class ExceptionConverter : JsonConverter<Exception>
{
    public override Exception Read(ref Utf8JsonReader r, Type t, JsonSerializerOptions o)
        => throw new NotSupportedException("Deserializing exceptions is not supported.");

    public override void Write(Utf8JsonWriter w, Exception value, JsonSerializerOptions o)
    {
        w.WriteStartObject();
        w.WritePropertyName("actorException");

        WriteExceptionObject(w, value);

        w.WriteEndObject();
    }

    /// <summary>
    /// Only inner exceptions are followed; AggregateException siblings beyond InnerException are
    /// not written.
    /// </summary>
    private static void WriteExceptionObject(Utf8JsonWriter w, Exception ex)
    {
        w.WriteStartObject();

        w.WriteString("type", ex.GetType().FullName);
        w.WriteString("message", ex.Message);

        if (!string.IsNullOrEmpty(ex.Source))
        {
            w.WriteString("source", ex.Source);
        }

        if (!string.IsNullOrEmpty(ex.StackTrace))
        {
            w.WriteString("stackTrace", ex.StackTrace);
        }

        if (ex.InnerException != null)
        {
            w.WritePropertyName("inner");
            WriteExceptionObject(w, ex.InnerException);
        }

        w.WriteEndObject();
    }
}
