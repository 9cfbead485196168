/*
 * Serializes an exception for output only, as an object whose single "actorException" property
 * holds the type, message, optional source and stack trace, with inner exceptions nested under
 * "inner". Reading always throws NotSupportedException.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Core.Shared.Converters.Json;

public sealed class ExceptionConverter : JsonConverter<Exception>
{
    public override Exception Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        => throw new NotSupportedException("Deserializing exceptions is not supported.");

    public override void Write(Utf8JsonWriter writer, Exception value, JsonSerializerOptions options)
    {
        writer.WriteStartObject();
        writer.WritePropertyName("actorException");

        WriteExceptionObject(writer, value);

        writer.WriteEndObject();
    }

    /// <summary>
    /// Calls itself once per InnerException, so the JSON nests as deep as that chain. A null or
    /// empty source or stack trace is left out rather than written as an empty string.
    /// </summary>
    private static void WriteExceptionObject(Utf8JsonWriter writer, Exception ex)
    {
        writer.WriteStartObject();

        writer.WriteString("type", ex.GetType().FullName);
        writer.WriteString("message", ex.Message);

        if (!string.IsNullOrEmpty(ex.Source))
        {
            writer.WriteString("source", ex.Source);
        }

        if (!string.IsNullOrEmpty(ex.StackTrace))
        {
            writer.WriteString("stackTrace", ex.StackTrace);
        }

        if (ex.InnerException != null)
        {
            writer.WritePropertyName("inner");
            WriteExceptionObject(writer, ex.InnerException);
        }

        writer.WriteEndObject();
    }
}
