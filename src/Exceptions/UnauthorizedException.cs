/*
 * Exception with the fixed code "UNAUTHORIZED" and status 401 Unauthorized. Only the message
 * varies.
 */
using System.Net;

namespace Core.Shared.Exceptions;

public class UnauthorizedException : CustomException
{
    public UnauthorizedException(string message)  : base("UNAUTHORIZED", message, HttpStatusCode.Unauthorized)
    {
    }
}
