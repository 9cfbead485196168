/*
 * Exception with the fixed code "MISSING_HEADER" and status 400 Bad Request. Only the message
 * varies.
 */
using System.Net;

namespace Core.Shared.Exceptions;

public class MissingHeaderException : CustomException
{
    public MissingHeaderException(string message) : base("MISSING_HEADER", message, HttpStatusCode.BadRequest)
    {
    }
}
