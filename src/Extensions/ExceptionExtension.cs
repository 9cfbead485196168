/*
 * Turns an exception and its inner exceptions into indented JSON text or into an anonymous object.
 * Reference cycles are ignored rather than causing a failure.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Core.Shared.Extensions;

public static class ExceptionExtension
{
    private static readonly JsonSerializerOptions ExceptionSerializeOptions = new()
    {
        WriteIndented = true,
        ReferenceHandler = ReferenceHandler.IgnoreCycles
    };

    /// <summary>
    /// Each inner exception is serialized on its own and embedded as a string, so nested levels
    /// appear as escaped JSON text inside the outer document.
    /// </summary>
    public static string ExceptionToJson(this Exception ex)
    {
        return System.Text.Json.JsonSerializer.Serialize(
            new
            {
                ex.GetType().FullName,
                ex.Message,
                ex.StackTrace,
                InnerException = ex.InnerException != null ? ExceptionToJson(ex.InnerException) : null,
                ex.Source,
                ex.HResult,
            }, ExceptionSerializeOptions);
    }

    /// <summary>
    /// Returns the same shape unserialized, but InnerException is still a JSON string built by
    /// ExceptionToJson.
    /// </summary>
    public static object ToObject(this Exception ex)
    {
        return new
        {
            ex.GetType().FullName,
            ex.Message,
            ex.StackTrace,
            InnerException = ex.InnerException != null ? ExceptionToJson(ex.InnerException) : null,
            ex.Source,
            ex.HResult,
        };
    }
}
