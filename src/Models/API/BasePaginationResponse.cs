/*
 * Paging response envelopes; in the generic form Request shares the data type T.
 */
using System.Text.Json.Serialization;

namespace Core.Shared.Models.API;

public class BasePaginationResponse
{
    public object? Data { get; set; }
    public object? Request { get; set; }
    public BasePaginationMeta Meta { get; set; }
}

public class BasePaginationResponse<T>
{
    public T Data { get; set; }
    public T? Request { get; set; }
    public BasePaginationMeta? Meta { get; set; }
}
