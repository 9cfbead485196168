/*
 * Exception with a caller-given code and message whose status defaults to 500 Internal Server
 * Error but can be overridden. The second constructor also passes the causing exception to the
 * base.
 */
using System.Net;

namespace Core.Shared.Exceptions;

public class PgpOperationException : CustomException
{
    public PgpOperationException(string code, string message, HttpStatusCode statusCode = HttpStatusCode.InternalServerError) 
        : base(code, message, statusCode)
    {
    }

    public PgpOperationException(string code, string message, Exception innerException, HttpStatusCode statusCode = HttpStatusCode.InternalServerError) 
        : base(code, message, innerException, statusCode)
    {
    }
}
