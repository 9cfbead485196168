/*
 * Idempotency error always at 400, with code IDEMPOTENT_ERROR unless a code is given.
 */
using System.Net;

namespace Core.Shared.Exceptions;

public class IdempotentException : CustomException
{
    public IdempotentException(string code, string message) : base(code, message, HttpStatusCode.BadRequest)
    {
    }

    public IdempotentException(string message) : base("IDEMPOTENT_ERROR", message, HttpStatusCode.BadRequest)
    {
    }
}
