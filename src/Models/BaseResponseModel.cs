/*
 * Response envelope whose Success defaults to true; Newtonsoft.Json omits Output, ErrorCode and
 * ErrorDescription when they are null, but they carry no System.Text.Json ignore rule.
 */
using Newtonsoft.Json;

namespace Core.Shared.Models;

public class BaseResponseModel : BaseModel
{
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public object? Output { get; set; } = default;

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? ErrorCode { get; set; } = default;

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string? ErrorDescription { get; set; } = default;

    public bool Success { get; set; } = true;
}
