/*
 * Classifies what a log entry records, from plain messages to service calls.
 */
namespace Core.Shared.Logger;

public enum LoggerInputType
{
    Message,
    Request,
    Response,
    Exception,
    ServiceCall
}
