/*
 * Exception with the fixed code "NOT_FOUND" and status 404 Not Found. Its DeleteIfJobException
 * flag stays false unless the second constructor or a later assignment sets it.
 */
using System.Net;

namespace Core.Shared.Exceptions;

public class NotFoundException : CustomException
{
    public bool DeleteIfJobException { get; set; }
    
    public NotFoundException(string message) : base("NOT_FOUND", message, HttpStatusCode.NotFound)
    {
    }
    
    public NotFoundException(string message, bool deleteIfJobException) : base("NOT_FOUND", message, HttpStatusCode.NotFound)
    {
        DeleteIfJobException = deleteIfJobException;
    }
}
