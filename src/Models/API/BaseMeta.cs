/*
 * Response metadata: a trace id, plus nullable paging counters in the derived class that are left
 * null when not set.
 */
using System.Text.Json.Serialization;

namespace Core.Shared.Models.API;

public class BaseMeta
{
    public string? TraceId { get; set; }
}

public class BasePaginationMeta : BaseMeta
{
    public int? CurrentPage { get; set; }
    public bool? HasNextPage { get; set; }
    public bool? HasPreviousPage { get; set; }
    public int? PageSize { get; set; }
    public int? TotalCount { get; set; }
    public int? TotalPages { get; set; }
}
