/*
 * Abstract output base over BaseModel that carries optional raw data, an info message and a result
 * code; both Newtonsoft.Json and System.Text.Json leave each of these out of the JSON when it is
 * null, while Success is always written and defaults to false.
 */
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace Core.Shared.Models;

public abstract class BaseOutputModel : BaseModel
{
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public object? RawData { get; set; } = default;

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? InfoMessage { get; set; } = default;

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? ResultCode { get; set; } = default;

    public bool Success { get; set; } = default;
}
