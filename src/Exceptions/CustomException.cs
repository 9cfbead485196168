/*
 * Base exception carrying an error code, an HTTP status code (default 500), and optional detail: a
 * list of error messages, a CustomError, or an inner exception. Each constructor fills only its
 * own detail, so ErrorMessages and CustomError stay null unless that constructor is used.
 * WithErrors and WithInner are named factories over the matching constructors.
 * CaptureException2Apm starts false.
 */
using System.Net;

namespace Core.Shared.Exceptions;

public class CustomException : Exception, IApmCaptureException
{
    public string Code { get; } = "UNKNOWN_ERROR";

    public CustomException(string code, string message,
        HttpStatusCode statusCode = HttpStatusCode.InternalServerError) : base(message)
    {
        Code = code;
        StatusCode = statusCode;
    }

    public CustomException(string code, string message, List<string> errors,
        HttpStatusCode statusCode = HttpStatusCode.InternalServerError) : base(message)
    {
        // A null list is stored as empty, so this form never leaves ErrorMessages null.
        if (errors == null) errors = new List<string>();
        ErrorMessages = errors;
        Code = code;
        StatusCode = statusCode;
    }

    /// <summary>
    /// CustomError is abstract and has no members, so callers supply their own subclass carrying
    /// the detail.
    /// </summary>
    public CustomException(string code, string message, CustomError customError, 
        HttpStatusCode statusCode = HttpStatusCode.InternalServerError) : base(message)
    {
        Code = code;
        StatusCode = statusCode;
        CustomError = customError;
    }

    public CustomException(string code, string message, Exception? innerException,
        HttpStatusCode statusCode = HttpStatusCode.InternalServerError) : base(message, innerException)
    {
        Code = code;
        StatusCode = statusCode;
    }

    public static CustomException WithErrors(string code, string message, List<string> errors,
        HttpStatusCode statusCode = HttpStatusCode.InternalServerError) =>
        new(code, message, errors, statusCode);

    public static CustomException WithInner(string code, string message, Exception innerException,
        HttpStatusCode statusCode = HttpStatusCode.InternalServerError) =>
        new(code, message, innerException, statusCode);

    public List<string>? ErrorMessages { get; }
    public HttpStatusCode StatusCode { get; }
    
    public CustomError? CustomError { get; }
    
    public bool CaptureException2Apm { get; set; }
}

public abstract class CustomError
{
    protected CustomError()
    {
    }
}
