/*
 * Error with a caller-supplied code, always 409 Conflict.
 */
using System.Net;

namespace Core.Shared.Exceptions;

public class ConflictException : CustomException
{
    public ConflictException(string code, string message) : base(code, message, HttpStatusCode.Conflict)
    {
    }
}
