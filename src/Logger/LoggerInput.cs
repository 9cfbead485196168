/*
 * Carries one log entry's data as settable properties: the message with its class and method, the
 * HTTP call with its timing and status code, an exception and free-form extras. Text, time stamps
 * and status code may stay null and ElapsedTime stays zero when unset; Parameters starts as an
 * empty dictionary, so callers can add to it directly.
 */
namespace Core.Shared.Logger;

/// <summary>
/// One log entry as the library's callers fill it.
/// </summary>
public class LoggerInput
{
    public string? Message { get; set; }
    public string? Class { get; set; }
    public string? Method { get; set; }
    public bool Notify { get; set; }
    public string? NotifyCategory { get; set; }
    public LoggerInputType Type { get; set; }
    public LogSourceType LogSource { get; set; }
    public string? HttpMethod { get; set; }
    public string? Url { get; set; }
    public string? Action { get; set; }
    public string? Content { get; set; }
    public string? ServiceRequest { get; set; }
    public string? ServiceResponse { get; set; }
    public DateTime? ServiceStartTime { get; set; }
    public DateTime? ServiceEndTime { get; set; }
    public TimeSpan ElapsedTime { get; set; }
    public int? StatusCode { get; set; }
    public Exception? Exception { get; set; }
    public object? AdditionalInfo { get; set; }
    public Dictionary<string, object> Parameters { get; set; } = new();
}
