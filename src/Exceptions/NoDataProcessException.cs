/*
 * Exception with the fixed code "NO_DATA" and status 404 Not Found. The second constructor also
 * sets DeleteIfJobException, which otherwise stays false until assigned.
 */
using System.Net;

namespace Core.Shared.Exceptions;

public class NoDataProcessException : CustomException
{
    public bool DeleteIfJobException { get; set; }

    public NoDataProcessException(string message) : base("NO_DATA", message, HttpStatusCode.NotFound)
    {
    }
    
    public NoDataProcessException(string message, bool deleteIfJobException) : base("NO_DATA", message, HttpStatusCode.NotFound)
    {
        DeleteIfJobException = deleteIfJobException;
    }
}
