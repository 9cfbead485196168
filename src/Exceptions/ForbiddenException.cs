/*
 * Error always returned with 403 Forbidden; the one-argument form uses code FORBIDDEN.
 */
using System.Net;

namespace Core.Shared.Exceptions;

public class ForbiddenException : CustomException
{
    public ForbiddenException(string message) : base("FORBIDDEN", message, HttpStatusCode.Forbidden)
    {
    }
    public ForbiddenException(string code, string message, string? traceId = null) : base(code, message, HttpStatusCode.Forbidden)
    {
    }
}
