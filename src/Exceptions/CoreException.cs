/*
 * Error with code CORE_EXCEPTION, always 400, with an optional inner exception.
 */
using System.Net;

namespace Core.Shared.Exceptions;

public class CoreException : CustomException
{
    public CoreException(string message) : base("CORE_EXCEPTION", message, HttpStatusCode.BadRequest)
    {
    }
    
    public CoreException(string message, Exception? ex) : base("CORE_EXCEPTION", message, ex, HttpStatusCode.BadRequest)
    {
    }
}
