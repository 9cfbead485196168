/*
 * Extends HeaderNeutralHttpClientInspector by copying headers from the shared base header context
 * onto each outgoing request, before the base handler logs and sends it. X and DLF headers are
 * always forwarded and NDLF headers only when the request opts in. Keys containing "dapr" are
 * skipped, and request headers named in excluded-headers are removed last.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Core.Shared.Extensions;
using Core.Shared.Interfaces;
using Core.Shared.Logger;
using Core.Shared.Settings;
using Microsoft.AspNetCore.Http;
using Polly;

namespace Core.Shared.Helpers.Http;

public class HttpClientInspector : HeaderNeutralHttpClientInspector {
    private readonly IHttpContextAccessor? _httpContextAccessor;
    private readonly ITraceContextAccessor? _traceContextAccessor;
    private readonly IBaseHeaderContextAccessor? _baseHeaderContextAccessor;
    private readonly ILogger _logger;
    private readonly ContentMasker _contentMasker;

    public HttpClientInspector(ILogger logger,
        IHttpContextAccessor httpContextAccessor,
        ITraceContextAccessor traceContextAccessor,
        IBaseHeaderContextAccessor baseHeaderContextAccessor,
        ContentMasker contentMasker) : base(logger, httpContextAccessor, traceContextAccessor,
        baseHeaderContextAccessor, contentMasker) {
        _logger = logger;
        _httpContextAccessor = httpContextAccessor;
        _traceContextAccessor = traceContextAccessor;
        _baseHeaderContextAccessor = baseHeaderContextAccessor;
        _contentMasker = contentMasker;
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
        CancellationToken cancellationToken) {
        // Content headers are skipped because HttpRequestHeaders.Add rejects them, and a header
        // the request already has is never overwritten, so values set by the caller win.
        foreach (var h in _baseHeaderContextAccessor!.BaseContext.XHeaders
                     .Where(h => !h.Key.Contains("dapr", StringComparison.OrdinalIgnoreCase))) {
            var (key, value) = h;
            // Strip the x-dlf- prefix from the header key before adding to the request:
            // x-dlf-ApiLogicalName -> ApiLogicalName
            if (key.StartsWith("x-dlf-", StringComparison.OrdinalIgnoreCase)) {
                var realKey = key[6..];
                if (!HttpHeaderHelper.IsContentHeader(realKey) && !request.Headers.TryGetValues(realKey, out _)) {
                    request.Headers.Add(realKey, value);
                }
            } else {
                // Non x-dlf- headers are forwarded as-is
                if (!HttpHeaderHelper.IsContentHeader(key) && !request.Headers.TryGetValues(key, out _)) {
                    request.Headers.Add(key, value);
                }
            }
        }

        foreach (var dlfHeader in _baseHeaderContextAccessor.BaseContext.DLFHeaders
                     .Where(h => !h.Key.Contains("dapr", StringComparison.OrdinalIgnoreCase))) {
            var (key, value) = dlfHeader;
            // The first four characters of each key are dropped to form the outgoing header name.
            var headerName = key[4..];
            if (!HttpHeaderHelper.IsContentHeader(headerName) && !request.Headers.TryGetValues(headerName, out _)) {
                request.Headers.Add(headerName, value);
            }
        }

        request.Headers.TryGetValues("include-ndlf-headers", out var ndlfHeaderValues);

        // NDLF headers are forwarded only when include-ndlf-headers carries the value true, in any
        // case; the opt-in header itself stays on the request.
        if (ndlfHeaderValues != null && ndlfHeaderValues.Contains("true", StringComparer.OrdinalIgnoreCase)) {
            foreach (var ndlfHeader in _baseHeaderContextAccessor.BaseContext.NDLFHeaders.Where(h =>
                         !h.Key.Contains("dapr", StringComparison.OrdinalIgnoreCase))) {
                var (key, value) = ndlfHeader;
                // Here the first five characters of the key are removed.
                var headerName = key[5..];
                if (!HttpHeaderHelper.IsContentHeader(headerName) && !request.Headers.TryGetValues(headerName, out _)) {
                    request.Headers.Add(headerName, value);
                }
            }
        }

        // Exclusion runs after all copying, so it can also drop headers just taken from the
        // context; each value of excluded-headers names a header to remove.
        request.Headers.TryGetValues("excluded-headers", out var excludedHeaders);

        foreach (var header in excludedHeaders ?? Enumerable.Empty<string>()) {
            if (request.Headers.Contains(header)) {
                request.Headers.Remove(header);
            }
        }

        // The control header is removed so it is not sent on to the remote service.
        if (request.Headers.Contains("excluded-headers")) {
            request.Headers.Remove("excluded-headers");
        }

        // A fresh Polly Context is attached here as well, before the base class does its trace,
        // logging and send work.
        request.SetPolicyExecutionContext(new Context());
        return await base.SendAsync(request, cancellationToken);
    }
}
