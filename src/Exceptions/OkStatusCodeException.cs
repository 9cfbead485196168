/*
 * Exception with a caller-given code and message that passes HTTP status 200 OK to its base.
 */
using System.Net;

namespace Core.Shared.Exceptions;

public class OkStatusCodeException : CustomException
{
    public OkStatusCodeException(string code, string message) : base(code, message, HttpStatusCode.OK)
    {
    }
}
