/*
 * Record form of the response envelope, which also gets AdditionalData and ConvertType from
 * BaseRecord; Success starts true, and Newtonsoft.Json skips a null Output or null error fields.
 */
using Newtonsoft.Json;

namespace Core.Shared.Models;

public record BaseResponseRecord : BaseRecord
{
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public object? Output { get; set; } = default;

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? ErrorCode { get; set; } = default;

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? ErrorDescription { get; set; } = default;

    public bool Success { get; set; } = true;
}
