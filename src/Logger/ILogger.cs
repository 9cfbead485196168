namespace Core.Shared.Logger;

/// <summary>
/// The library's logger contract; a service implements it and hands it in.
/// </summary>
public interface ILogger
{
    void Info(LoggerInput input);

    void Warn(LoggerInput input);

    void Error(LoggerInput input);

    void LogError(Exception exception, string message, params object[] args);
}
