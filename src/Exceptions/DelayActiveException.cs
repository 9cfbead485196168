using System.Net;

namespace Core.Shared.Exceptions;

/// <summary>
/// Error with code DELAY_ACTIVE and status 409; RemainingDelayMs is set only by the second
/// constructor and otherwise stays null.
/// </summary>
public class DelayActiveException : CustomException
{
    public DelayActiveException(string message) : base("DELAY_ACTIVE", message, HttpStatusCode.Conflict)
    {
    }

    public DelayActiveException(string message, int remainingDelayMs) : base("DELAY_ACTIVE", message, HttpStatusCode.Conflict)
    {
        RemainingDelayMs = remainingDelayMs;
    }

    public int? RemainingDelayMs { get; }
}
