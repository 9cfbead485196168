/*
 * Business-rule error that defaults to 400; the one-argument-message form uses code
 * BUSINESS_EXCEPTION.
 */
using System.Net;

namespace Core.Shared.Exceptions;

public class BusinessException : CustomException
{
    public BusinessException(string message, HttpStatusCode statusCode = HttpStatusCode.BadRequest)
        : base("BUSINESS_EXCEPTION", message, statusCode)
    {
    }

    public BusinessException(string code, string message, HttpStatusCode statusCode = HttpStatusCode.BadRequest)
        : base(code, message, statusCode)
    {
    }
}
