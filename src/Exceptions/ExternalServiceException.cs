/*
 * External-service error defaulting to 503. Codes get an "EXT_" prefix, e.g. "TIMEOUT" becomes
 * "EXT_TIMEOUT", and the code-less form uses EXTERNAL_SERVICE_ERROR. Omitted error lists become
 * empty in the base.
 */
using System.Net;

namespace Core.Shared.Exceptions;

public class ExternalServiceException : CustomException
{

    public ExternalServiceException(Enum code) : base($"EXT_{code.GetName()}", code.GetName(), HttpStatusCode.ServiceUnavailable)
    {
    }

    public ExternalServiceException(Enum code, string message) : base($"EXT_{code.GetName()}", message, HttpStatusCode.ServiceUnavailable)
    {
    }

    public ExternalServiceException(string code, string message, List<string> errors = null,
        HttpStatusCode statusCode = HttpStatusCode.ServiceUnavailable) : base($"EXT_{code}", message, errors, statusCode)
    {
    }
    
    public ExternalServiceException(string message, List<string> errors = null,
        HttpStatusCode statusCode = HttpStatusCode.ServiceUnavailable) : base("EXTERNAL_SERVICE_ERROR", message, errors, statusCode)
    {
    }
}
