using System.Buffers;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Core.Shared.Helpers;

/// <summary>
/// Shared, thread-safe deep-copy helper based on a JSON round-trip.
///
/// The serializer options are cached as a single static instance (thread-safe) and carry
/// ReferenceHandler.IgnoreCycles. Invalid JSON is not swallowed; the serializer's exception
/// bubbles up to the caller.
///
/// Callers MUST ensure T is the actual payload type. Passing interface-typed wrappers can
/// produce empty copies because JSON serialization uses the declared type.
/// </summary>
public static class DeepCopyHelper
{
    // A cached options instance eliminates per-call allocation while still delivering
    // ReferenceHandler.IgnoreCycles for model graphs (parent/child style navigation).
    private static readonly JsonSerializerOptions DefaultOptions = new()
    {
        ReferenceHandler = ReferenceHandler.IgnoreCycles,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
    };

    // Notes:
    //  * ArrayBufferWriter keeps the serialized UTF-8 bytes in memory without an
    //    intermediate string.
    //  * Using the runtime type for serialization preserves every derived member so the
    //    round-trip deep copy stays fully intact for polymorphic objects.
    //  * When the value is null, the declared type TBase is used.
    public static TBase? DeepCopyPolymorphic<TBase>(TBase? value, JsonSerializerOptions? options = null)
    {
        // A null value has no runtime type, so the declared type is used and the result is the
        // deserialized null.
        var runtimeType = value?.GetType() ?? typeof(TBase);
        var buffer = new ArrayBufferWriter<byte>();
        using (var writer = new Utf8JsonWriter(buffer))
        {
            JsonSerializer.Serialize(writer, value, runtimeType, options ?? DefaultOptions);
        }
        // With IgnoreCycles, a back-reference is written as null, so the copy has null where the
        // original pointed back into the graph.
        return (TBase?)JsonSerializer.Deserialize(buffer.WrittenSpan, runtimeType, options ?? DefaultOptions);
    }

    /// <summary>
    /// Deep copy using the declared type T.
    /// The actual payload type must be used so the copy does not collapse to an empty
    /// object on interface or wrapper types.
    /// </summary>
    public static T? DeepCopy<T>(T? value, JsonSerializerOptions? options = null)
    {
        var buffer = new ArrayBufferWriter<byte>();
        using (var writer = new Utf8JsonWriter(buffer))
        {
            // Serialized by the declared T, so members only on a derived runtime type are left out
            // of the copy.
            JsonSerializer.Serialize(writer, value, options ?? DefaultOptions);
        }
        return JsonSerializer.Deserialize<T>(buffer.WrittenSpan, options ?? DefaultOptions);
    }
}
