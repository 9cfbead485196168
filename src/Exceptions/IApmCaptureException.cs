using Core.Shared.Enums;

namespace Core.Shared.Exceptions
{
    /// <summary>
    /// Implementers choose through this flag whether the exception is sent to APM.
    /// </summary>
    public interface IApmCaptureException
    {
        bool CaptureException2Apm { get; set; }
    }
}
