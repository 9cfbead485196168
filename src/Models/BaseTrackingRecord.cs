/*
 * Record twin of BaseTrackingModel: TraceId stays null until it is set, a blank id passed to
 * SetTrackingId leaves the current value in place, and the same instance is returned.
 */
namespace Core.Shared.Models;

public abstract record BaseTrackingRecord
{
    public BaseTrackingRecord()
    {
    }
    public BaseTrackingRecord(string traceId)
    {
        this.TraceId = traceId;
    }
    public string TraceId { get; set; } = default!;
    public BaseTrackingRecord SetTrackingId(string traceId)
    {
        if (!string.IsNullOrWhiteSpace(traceId))
        {
            this.TraceId = traceId;
        }

        return this;
    }
}
