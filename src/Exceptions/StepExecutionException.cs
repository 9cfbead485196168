/*
 * Exception with a caller-given code and message, always passed to its base with status 500
 * Internal Server Error.
 */
using System.Net;

namespace Core.Shared.Exceptions;

public class StepExecutionException : CustomException
{
    public StepExecutionException(string code, string message) : base(code, message, HttpStatusCode.InternalServerError)
    {
    }
}
