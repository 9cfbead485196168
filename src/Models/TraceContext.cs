namespace Core.Shared.Models;

/// <summary>
/// Trace data of the current unit of work.
/// </summary>
public class TraceContext
{
    public string? TraceId { get; set; }

    /// <summary>
    /// Set once an exception was sent to APM, so it is not reported twice.
    /// </summary>
    public bool ApmExceptionCaptured { get; set; }
}
