/*
 * Logging helpers built on ILogger. They open scopes named after an operation, trace method entry
 * and exit using caller information, time synchronous and asynchronous delegates, serialize
 * objects into log messages, and choose the log level for HTTP and service calls from their
 * outcome. The timing helpers open a scope first through BeginOperationScope, so every message
 * they write carries the Operation and OperationStartTime properties. Helpers that check IsEnabled
 * skip formatting and serialization when their level is off.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Core.Shared.Extensions;

/// <summary>
/// Logging İşlemlerini Kolaylaştırma 
/// </summary>
public static class LoggingExtensions
{
    /// <summary>
    /// Duplicate keys in properties make ToDictionary throw. The two fixed keys are written last,
    /// so they overwrite caller entries with the same names. Disposing the returned value ends the
    /// scope.
    /// </summary>
    public static IDisposable BeginOperationScope(
        this ILogger logger,
        string operationName,
        params (string key, object value)[] properties)
    {
        var scopeProperties = properties.ToDictionary(p => p.key, p => p.value);
        scopeProperties["Operation"] = operationName;
        scopeProperties["OperationStartTime"] = DateTime.UtcNow;
        
        return logger.BeginScope(scopeProperties);
    }

    /// <summary>
    /// The compiler fills the caller arguments at the call site; only the file name, not the full
    /// path, is logged.
    /// </summary>
    public static void LogMethodEntry(
        this ILogger logger,
        [CallerMemberName] string memberName = "",
        [CallerFilePath] string sourceFilePath = "",
        [CallerLineNumber] int sourceLineNumber = 0)
    {
        if (logger.IsEnabled(LogLevel.Trace))
        {
            logger.LogTrace(
                "→ Entering {MemberName} [{FileName}:{LineNumber}]",
                memberName,
                Path.GetFileName(sourceFilePath),
                sourceLineNumber);
        }
    }

    public static void LogMethodExit(
        this ILogger logger,
        [CallerMemberName] string memberName = "",
        [CallerFilePath] string sourceFilePath = "")
    {
        if (logger.IsEnabled(LogLevel.Trace))
        {
            logger.LogTrace(
                "← Exiting {MemberName} [{FileName}]",
                memberName,
                Path.GetFileName(sourceFilePath));
        }
    }

    /// <summary>
    /// The scope is disposed when the method returns, after the final message has been logged.
    /// Failures are logged with the elapsed time and then rethrown with their original stack.
    /// </summary>
    public static T LogExecutionTime<T>(
        this ILogger logger,
        string operationName,
        Func<T> operation)
    {
        using var activity = logger.BeginOperationScope(operationName);
        var stopwatch = Stopwatch.StartNew();
        
        try
        {
            logger.LogDebug("Starting operation: {OperationName}", operationName);
            // The elapsed time covers only the delegate, not the scope setup.
            var result = operation();
            stopwatch.Stop();
            
            logger.LogInformation(
                "Operation completed: {OperationName} in {ElapsedMs}ms",
                operationName,
                stopwatch.ElapsedMilliseconds);
            
            return result;
        }
        catch (Exception ex)
        {
            stopwatch.Stop();
            logger.LogError(
                ex,
                "Operation failed: {OperationName} after {ElapsedMs}ms",
                operationName,
                stopwatch.ElapsedMilliseconds);
            throw;
        }
    }

    /// <summary>
    /// The stopwatch spans the whole awaited task. Exceptions thrown synchronously by the delegate
    /// or raised by the task both reach the catch block.
    /// </summary>
    public static async Task<T> LogExecutionTimeAsync<T>(
        this ILogger logger,
        string operationName,
        Func<Task<T>> operation)
    {
        using var activity = logger.BeginOperationScope(operationName);
        var stopwatch = Stopwatch.StartNew();
        
        try
        {
            logger.LogDebug("Starting async operation: {OperationName}", operationName);
            var result = await operation();
            stopwatch.Stop();
            
            logger.LogInformation(
                "Async operation completed: {OperationName} in {ElapsedMs}ms",
                operationName,
                stopwatch.ElapsedMilliseconds);
            
            return result;
        }
        catch (Exception ex)
        {
            stopwatch.Stop();
            logger.LogError(
                ex,
                "Async operation failed: {OperationName} after {ElapsedMs}ms",
                operationName,
                stopwatch.ElapsedMilliseconds);
            throw;
        }
    }

    /// <summary>
    /// Nothing is serialized when the level is disabled. A null obj is logged as the text "null".
    /// If Newtonsoft serialization throws, a warning and a placeholder with the type name are
    /// logged instead, so serialization errors never reach the caller.
    /// </summary>
    public static void LogObject(
        this ILogger logger,
        LogLevel logLevel,
        string propertyName,
        object? obj)
    {
        if (!logger.IsEnabled(logLevel)) return;

        try
        {
            var json = obj != null 
                ? Newtonsoft.Json.JsonConvert.SerializeObject(obj)
                : "null";
            logger.Log(logLevel, "{PropertyName}: {ObjectJson}", propertyName, json);
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex, "Failed to serialize object for logging. Property: {PropertyName}", propertyName);
            logger.Log(logLevel, "{PropertyName}: [Serialization Failed - {ObjectType}]", propertyName, obj?.GetType().Name ?? "null");
        }
    }

    public static void LogHttpCall(
        this ILogger logger,
        string method,
        string url,
        int statusCode,
        TimeSpan duration,
        Exception? exception = null)
    {
        // Any exception or a status of 400 or above logs at Error, e.g. 404 gives Error and 302
        // gives Information.
        var logLevel = exception != null || statusCode >= 400 
            ? LogLevel.Error 
            : LogLevel.Information;

        if (exception != null)
        {
            logger.Log(
                logLevel,
                exception,
                "HTTP {Method} {Url} responded {StatusCode} in {ElapsedMs}ms",
                method,
                url,
                statusCode,
                duration.TotalMilliseconds);
        }
        else
        {
            logger.Log(
                logLevel,
                "HTTP {Method} {Url} responded {StatusCode} in {ElapsedMs}ms",
                method,
                url,
                statusCode,
                duration.TotalMilliseconds);
        }
    }

    public static void LogServiceCall(
        this ILogger logger,
        string serviceName,
        string operationName,
        TimeSpan duration,
        bool success,
        Exception? exception = null)
    {
        // Only success with no exception logs at Information. Passing success true together with
        // an exception gives Error while the Status text still reads "succeeded".
        var logLevel = success && exception == null 
            ? LogLevel.Information 
            : LogLevel.Error;

        if (exception != null)
        {
            logger.Log(
                logLevel,
                exception,
                "Service call {ServiceName}.{OperationName} {Status} in {ElapsedMs}ms",
                serviceName,
                operationName,
                success ? "succeeded" : "failed",
                duration.TotalMilliseconds);
        }
        else
        {
            logger.Log(
                logLevel,
                "Service call {ServiceName}.{OperationName} {Status} in {ElapsedMs}ms",
                serviceName,
                operationName,
                success ? "succeeded" : "failed",
                duration.TotalMilliseconds);
        }
    }
}
