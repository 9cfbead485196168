/*
 * Marks exceptions with a flag about APM capture; the extension sets it and returns the same
 * exception for fluent throwing.
 */
namespace Core.Shared.Exceptions;

public interface IApmCaptureException
{
    public bool CaptureException2Apm { get; set; }
}

public static class ApmCaptureExceptionExtensions
{
    public static T CaptureToApm<T>(this T exception, bool capture = true) where T : Exception, IApmCaptureException
    {
        exception.CaptureException2Apm = capture;
        return exception;
    }
}
