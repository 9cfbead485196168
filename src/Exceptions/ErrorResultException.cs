/*
 * Exception that keeps an ErrorResult alongside the base code, message and status, with 400 as the
 * default. The enum forms use code.GetName() as the code, and also as the message when none is
 * given. The string forms build the ErrorResult from the same code and message passed to the base.
 */
using System.Net;
using Core.Shared.API;

namespace Core.Shared.Exceptions;

public class ErrorResultException : CustomException
{
    public ErrorResult ErrorResult { get; set; }

    public ErrorResultException(Enum code) : base(code.GetName(), code.GetName(), HttpStatusCode.BadRequest)
    {
        ErrorResult = new ErrorResult(code.GetName(), code.GetName());
    }
    
    public ErrorResultException(Enum code, string message) : base(code.GetName(), message, HttpStatusCode.BadRequest)
    {
        ErrorResult = new ErrorResult(code.GetName(), message);
    }
    
    public ErrorResultException(string code) : base(code, code, HttpStatusCode.BadRequest)
    {
        ErrorResult = new ErrorResult(code, code);
    }
    
    public ErrorResultException(string code, string message) : base(code, message, HttpStatusCode.BadRequest)
    {
        ErrorResult = new ErrorResult(code, message);
    }
    
    public ErrorResultException(string code, string message, HttpStatusCode statusCode) : base(code, message, statusCode)
    {
        ErrorResult = new ErrorResult(code, message);
    }

    /// <summary>
    /// A null Message gets a fixed fallback text and a StatusCode of 0 becomes 400, e.g. 0 gives
    /// BadRequest and 404 stays NotFound. The error messages pass through the list constructor, so
    /// null becomes an empty list in the base.
    /// </summary>
    public ErrorResultException(ErrorResult errorResult) : base(
        errorResult.Code,
        errorResult.Message ?? "An ErrorResult has been occured",
        errorResult.ErrorMessages,
        errorResult.StatusCode == 0 ? HttpStatusCode.BadRequest : (HttpStatusCode)errorResult.StatusCode)
    {
        ErrorResult = errorResult;
    }
}
