/*
 * Standard response envelopes pairing data and the echoed request with trace metadata.
 */
using System.Text.Json.Serialization;

namespace Core.Shared.Models.API;

public class BaseResponse
{
    public object? Data { get; set; }
    public object? Request { get; set; }
    public BaseMeta? Meta { get; set; }
}

public class BaseResponse<T>
{
    public T? Data { get; set; }
    public object? Request { get; set; }
    public BaseMeta? Meta { get; set; }
}
