/*
 * Masks JSON or XML content, query strings and job payloads, either completely or only for
 * sensitive property names. The isXml flag picks the format, and skip or exclude lists spare named
 * properties or parameters. GetMaskedPropertyList returns the property names as a list.
 */
using Core.Shared.Interfaces;

namespace Core.Shared.Helpers;

public interface IContentMasker : IScopedService
{
    string MaskAllData(string content, bool isXml = false, string[] skipProperties = null);
    string MaskSensitiveData(string content, bool isXml = false);
    string MaskSensitiveData(string content, bool isXml, IEnumerable<string> additionalMaskProperties, IEnumerable<string> excludeProperties);
    string MaskProperties(string content, IEnumerable<string> propertiesToMask, bool isXml = false);
    string MaskJobPayloadForDisplay(string content, IEnumerable<string> wholesaleObjectKeys = null);
    string MaskQueryStringSensitiveData(string queryString);
    string MaskAllQueryStringData(string queryString, string[] skipParameters = null);
    List<string> GetMaskedPropertyList();
}
