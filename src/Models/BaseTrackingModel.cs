/*
 * Abstract base that holds a trace id. SetTrackingId overwrites it only with non-blank text and
 * returns the instance for chaining, while the constructor assigns the id without checking it.
 */
namespace Core.Shared.Models;

public abstract class BaseTrackingModel
{
    public BaseTrackingModel()
    {
    }
    public BaseTrackingModel(string traceId)
    {
        this.TraceId = traceId;
    }
    public string TraceId { get; set; } = default!;
    public BaseTrackingModel SetTrackingId(string traceId)
    {
        if (!string.IsNullOrWhiteSpace(traceId))
        {
            this.TraceId = traceId;
        }

        return this;
    }
}
