namespace Core.Shared.Logger;

/// <summary>
/// Logger for code that has no injection; the service hands its ILogger in once at start.
/// </summary>
public static class StaticAppLogger
{
    public static ILogger? Logger { get; set; }

    public static void Error(string message, Exception exception)
    {
        Logger?.Error(new LoggerInput { Message = message, Exception = exception, Type = LoggerInputType.Exception });
    }
}
