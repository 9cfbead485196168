namespace Core.Shared.Helpers.Http;

public static class HttpHeaderHelper
{
    private static readonly HashSet<string> ContentHeaders = new(StringComparer.OrdinalIgnoreCase)
    {
        "Allow", "Content-Disposition", "Content-Encoding", "Content-Language", "Content-Length",
        "Content-Location", "Content-MD5", "Content-Range", "Content-Type", "Expires", "Last-Modified"
    };

    /// <summary>
    /// True for headers that belong on HttpContent, which HttpRequestHeaders.Add refuses.
    /// </summary>
    public static bool IsContentHeader(string headerName) => ContentHeaders.Contains(headerName);
}
