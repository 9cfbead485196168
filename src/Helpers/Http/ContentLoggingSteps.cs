/*
 * Names the two sides of an HTTP exchange whose content can be logged.
 */
namespace Core.Shared.Helpers.Http;

public enum ContentLoggingSteps
{
    Request,
    Response
}
