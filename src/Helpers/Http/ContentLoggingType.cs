/*
 * Options that choose which sides of an HTTP exchange have their content logged, and in what form,
 * or none at all.
 */
namespace Core.Shared.Helpers.Http;

public enum ContentLoggingType
{ 
    All,
    Request,
    Response,
    AllNodes,
    RequestNodes,
    ResponseNodes,
    MaskRequestRawResponse,
    MaskResponseRawRequest,
    None
}
