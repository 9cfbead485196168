/*
 * Logs each outgoing HttpClient call as a service-call entry, working as a DelegatingHandler in
 * the client pipeline. SendAsync adds a trace id header when it is absent. It reads a
 * content-logging mode and mask lists from request headers through HttpClientInspectorHelper, and
 * captures the request body either masked by ContentMasker or as a placeholder text. It then times
 * the inner handler's call. An exception is logged at error level with status 502 and rethrown; a
 * response has its body captured under the same mode. Failed responses have their bodies logged
 * even when the mode turns them off, and are logged as errors; successes are logged as info.
 */
using System;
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

public class HeaderNeutralHttpClientInspector : DelegatingHandler {
    private readonly IHttpContextAccessor? _httpContextAccessor;
    private readonly ITraceContextAccessor? _traceContextAccessor;
    private readonly IBaseHeaderContextAccessor? _baseHeaderContextAccessor;
    private readonly ILogger _logger;
    private readonly ContentMasker _contentMasker;

    public HeaderNeutralHttpClientInspector(ILogger logger,
        IHttpContextAccessor httpContextAccessor,
        ITraceContextAccessor traceContextAccessor,
        IBaseHeaderContextAccessor baseHeaderContextAccessor,
        ContentMasker contentMasker) {
        _logger = logger;
        _httpContextAccessor = httpContextAccessor;
        _traceContextAccessor = traceContextAccessor;
        _baseHeaderContextAccessor = baseHeaderContextAccessor;
        _contentMasker = contentMasker;
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
        CancellationToken cancellationToken) {
        // Started before the request body is read and masked, so ElapsedTime includes that work as
        // well as the network call.
        var stopWatch = System.Diagnostics.Stopwatch.StartNew();
        var requestContent = string.Empty;
        var responseContent = string.Empty;
        // A trace id header already set by the caller is kept; otherwise the current trace
        // context's id is added.
        if (!request.Headers.Contains(AppConstants.HttpTraceIdHeaderKey)) {
            request.Headers.Add(AppConstants.HttpTraceIdHeaderKey, _traceContextAccessor!.GetTraceContext().TraceId!);
        }

        // Both values come from request headers: with no logging header the mode is All, and with
        // no include-mask header the list is empty.
        var contentLogging = HttpClientInspectorHelper.GetContentLoggingType(request);
        var forceMaskProperties = HttpClientInspectorHelper.GetIncludeMaskedProperties(request);

        if (request.Content != null &&
            HttpClientInspectorHelper.ShouldLog(contentLogging, ContentLoggingSteps.Request)) {
            requestContent = await request.Content.ReadAsStringAsync(cancellationToken);
            // These three modes mask the whole body, sparing the property names from the exclude
            // header; other modes that log the request, such as Request, keep the body as read.
            if (contentLogging == ContentLoggingType.AllNodes ||
                contentLogging == ContentLoggingType.RequestNodes ||
                contentLogging == ContentLoggingType.MaskRequestRawResponse) {
                requestContent = _contentMasker.MaskAllData(requestContent,
                    false,
                    HttpClientInspectorHelper.GetExludedMaskedProperties(request));
            }

            // Forced masking runs after any full masking and applies whenever the request body is
            // logged, whatever the mode.
            if (forceMaskProperties.Length > 0) {
                requestContent = _contentMasker.MaskProperties(requestContent,
                    forceMaskProperties,
                    false);
            }
        }
        else if (request.Content == null) {
            // A request without a body logs an empty string, while a body that the mode excludes
            // logs the placeholder text that is checked for later.
            requestContent = string.Empty;
        }
        else {
            requestContent = AppConstants.ContentLoggingDisabledText;
        }

        var method = request.Method.ToString();
        var uri = request.RequestUri?.ToString();
        var path = request.RequestUri?.AbsolutePath;
        var logInput = new LoggerInput {
            Class = "HttpClientInspector",
            HttpMethod = method,
            Url = uri,
            Action = path,
            Type = LoggerInputType.ServiceCall,
            Message = "Rest API Call",
            ServiceRequest = requestContent,
            LogSource = LogSourceType.FileAndDb,
            ServiceStartTime = DateTime.Now
        };
        HttpResponseMessage response;
        try {
            // Attaches a new Polly Context to the request, replacing any stored earlier, before
            // the inner handler runs.
            request.SetPolicyExecutionContext(new Context());
            response = await base.SendAsync(request, cancellationToken);
        }
        catch (Exception ex) {
            stopWatch.Stop();
            // On failure the suppressed request body is swapped in for the placeholder;
            // CancellationToken.None is used because the call's own token may be the one that
            // ended it.
            if (request.Content != null &&
                logInput.ServiceRequest != null &&
                logInput.ServiceRequest.Equals(AppConstants.ContentLoggingDisabledText,
                    StringComparison.OrdinalIgnoreCase)) {
                requestContent = await request.Content.ReadAsStringAsync(CancellationToken.None);
                logInput.ServiceRequest = requestContent;
            }

            logInput.Content =
                $"{method} - {uri} - {path} Response Exception in {stopWatch.Elapsed.TotalMilliseconds} ms";
            logInput.ServiceEndTime = DateTime.Now;
            logInput.ElapsedTime = stopWatch.Elapsed;
            logInput.ServiceResponse = responseContent;
            logInput.Message = $"{logInput.Message} - Exception: {ex.Message}";
            logInput.Exception = ex;
            // Any exception is recorded as status 502 and flagged for notification, since no
            // response status exists.
            logInput.StatusCode = StatusCodes.Status502BadGateway;
            logInput.Notify = true;
            logInput.NotifyCategory = "HttpClientInspector";
            logInput.AdditionalInfo = new {
                Headers = HttpClientInspectorHelper.MaskHeaders(request.Headers),
                HttpMethod = method,
                Url = uri
            };
            _logger.Error(logInput);
            // Rethrows with the original stack trace after logging, so callers and outer handlers
            // still see the failure.
            throw;
        }

        stopWatch.Stop();
        logInput.ServiceEndTime = DateTime.Now;
        logInput.ElapsedTime = stopWatch.Elapsed;
        if (response.Content != null) {
            // A non-success status always reads the body, even when the mode skips responses;
            // masking still follows the mode, so with mode Request a 500 body gets only the forced
            // masks.
            if (HttpClientInspectorHelper.ShouldLog(contentLogging, ContentLoggingSteps.Response) ||
                !response.IsSuccessStatusCode) {
                responseContent = await response!.Content.ReadAsStringAsync(cancellationToken);
                switch (contentLogging) {
                    case ContentLoggingType.AllNodes:
                    case ContentLoggingType.ResponseNodes:
                    case ContentLoggingType.MaskResponseRawRequest:
                        responseContent = _contentMasker.MaskAllData(responseContent,
                            false,
                            HttpClientInspectorHelper.GetExludedMaskedProperties(request));
                        break;
                }

                if (forceMaskProperties.Length > 0) {
                    responseContent = _contentMasker.MaskProperties(responseContent,
                        forceMaskProperties,
                        false);
                }
            }
            else {
                responseContent = AppConstants.ContentLoggingDisabledText;
            }
        }
        else {
            if (response.Content == null) {
                responseContent = string.Empty;
            }
            else {
                responseContent = AppConstants.ContentLoggingDisabledText;
            }
        }


        // For a failed call whose request body was replaced by the placeholder, the body is read
        // again so the error entry shows what was sent.
        if (!response.IsSuccessStatusCode && request.Content != null &&
            logInput.ServiceRequest != null &&
            logInput.ServiceRequest.Equals(AppConstants.ContentLoggingDisabledText, StringComparison.OrdinalIgnoreCase)) {
            requestContent = await request.Content.ReadAsStringAsync(cancellationToken);
            logInput.ServiceRequest = requestContent;
        }

        if (!response.IsSuccessStatusCode && response.Content != null &&
            logInput.ServiceResponse != null &&
            logInput.ServiceResponse.Equals(AppConstants.ContentLoggingDisabledText, StringComparison.OrdinalIgnoreCase)) {
            responseContent = await response.Content.ReadAsStringAsync(cancellationToken);
        }

        logInput.ServiceResponse = responseContent;
        logInput.StatusCode = (int)response.StatusCode;
        logInput.Parameters.Add("StatusCode", response.StatusCode);
        var reqHeaders = HttpClientInspectorHelper.MaskHeaders(request.Headers);
        // Both header sets are masked by name through MaskHeaders; missing response headers give
        // an empty dictionary.
        var resHeaders = response.Headers != null
            ? HttpClientInspectorHelper.MaskHeaders(response.Headers)
            : new();
        logInput.AdditionalInfo = new {
            ReqHeaders = reqHeaders,
            ResHeaders = resHeaders,
            HttpMethod = method,
            Url = uri
        };
        logInput.Message = $"{logInput.Message} - {response.StatusCode} - {((int)response.StatusCode)}";
        logInput.Content =
            $"{method} - {uri} - {path} responded with {((int)response!.StatusCode)} in {logInput.ElapsedTime.TotalMilliseconds} ms";
        // The level follows IsSuccessStatusCode: codes 200 to 299 log as info, every other code as
        // error.
        if (!response.IsSuccessStatusCode) {
            _logger.Error(logInput);
        }
        else {
            _logger.Info(logInput);
        }

        return response;
    }
}
