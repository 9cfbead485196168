/*
 * Three values, Response, Exception and All; Response is 0 and so the default.
 */
namespace Core.Shared;

public enum EnvelopeDisableType
{
    Response,
    Exception,
    All
}
