/*
 * Exception with a caller-given code, message and optional error list, always passed to its base
 * with HttpStatusCode.InternalServerError.
 */
using System.Net;

namespace Core.Shared.Exceptions;

public class InternalServerException : CustomException
{
    public InternalServerException(string code, string message, List<string>? errors = default) :
        base(code, message, errors, HttpStatusCode.InternalServerError)
    {
    }
}
