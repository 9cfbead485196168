/*
 * Tests ContentMasker and its string helpers, and the HTTP client logging handlers that use it.
 * ContentMaskerTests pass JSON, XML, query strings and job payloads through one shared masker and
 * compare the exact masked output. HttpClientInspectorTests start a local Kestrel server on a free
 * port, send requests through the inspector handlers, and read what they logged from a FakeLogger.
 * Masking keeps the masker and its configuration in statics, so a test that changes the
 * configuration must restore it, and test parallelization is turned off for the assembly.
 */
using System.Net;
using System.Net.Http.Json;
using Core.Shared.Converters;
using Core.Shared.Helpers;
using Core.Shared.Helpers.Http;
using Core.Shared.Logger;
using Core.Shared.Models.Common;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;

namespace Core.Shared.Tests;

/// <summary>
/// One ContentMasker for every test, bound to one configuration as a service binds LoggerSettings: the
/// masker keeps its property list in a static cache.
/// </summary>
public static class Masking
{
    /// <summary>
    /// Settings the tests depend on: cardNo is added to the masked properties, city is excluded
    /// from them, and requestId is left alone when everything is masked.
    /// </summary>
    public static readonly IConfigurationRoot Configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
    {
        ["LoggerSettings:MaskedPropertyList:0"] = "cardNo",
        ["LoggerSettings:MaskedExcludePropertyList:0"] = "city",
        ["LoggerSettings:MaskAllExcludePropertyList:0"] = "requestId"
    }).Build();

    /// <summary>
    /// The masker is resolved from a container so it reads LoggerSettings through the options
    /// system; the settings-change test relies on a Reload of Configuration reaching it.
    /// </summary>
    public static readonly ContentMasker Masker = new ServiceCollection()
        .Configure<LoggerSettings>(Configuration.GetSection(nameof(LoggerSettings)))
        .AddScoped<ContentMasker>()
        .BuildServiceProvider()
        .GetRequiredService<ContentMasker>();
}

public class ContentMaskerTests
{
    private readonly ContentMasker _masker = Masking.Masker;

    [Fact]
    public void MaskAllData_masks_every_json_value_but_the_skipped_ones()
    {
        // Strings keep their first and last characters with one star for each hidden character, so
        // the 10-character name becomes 1 letter, 8 stars and 1 letter. A digit-only string
        // becomes the *#NUMERIC#* marker, age is skipped by the argument, and requestId is skipped
        // by the settings.
        var masked = _masker.MaskAllData("{\"requestId\":\"r-1\",\"user\":{\"name\":\"John Smith\",\"age\":42},\"cards\":[\"4111111111111111\",\"abcdef\"]}", skipProperties: ["age"]);

        Assert.Equal("{\"requestId\":\"r-1\",\"user\":{\"name\":\"J********h\",\"age\":42},\"cards\":[\"*#NUMERIC#*\",\"a****f\"]}", masked);
    }

    [Fact]
    public void MaskAllData_masks_xml_text_and_keeps_structure_and_skipped_elements()
    {
        var masked = _masker.MaskAllData("<r><id>12345</id><person><name>John Smith</name></person></r>", isXml: true, skipProperties: ["id"]);

        // Output is pretty-printed XML, so newlines and two-space indents are stripped before the
        // comparison.
        Assert.Equal("<r><id>12345</id><person><name>J********h</name></person></r>", masked.Replace("\n", "").Replace("  ", ""));
        // With the attribute's default skip list, the correlationId under Meta stays plain. In
        // mixed content, each text run is masked on its own and the child element stays where it
        // is.
        var mixed = _masker.MaskAllData("<msg><Meta><correlationId>c-778899</correlationId></Meta><note>call me at<phone>5551234</phone>tomorrow</note></msg>", isXml: true, skipProperties: new MaskRequestResponseLoggingAttribute().SkipProperties);
        Assert.Equal("<msg><Meta><correlationId>c-778899</correlationId></Meta><note>c********t<phone>*#NUMERIC#*</phone>t******w</note></msg>", mixed.Replace("\n", "").Replace("  ", ""));
    }

    [Fact]
    public void MaskSensitiveData_uses_defaults_plus_settings_less_exclusions_and_call_overrides()
    {
        const string json = "{\"password\":\"hunter22\",\"cardNo\":\"abcdef\",\"city\":\"Ankara\",\"amount\":\"ten\"}";

        // With no overrides, password is masked by the built-in defaults, cardNo by the settings,
        // city is kept because the settings exclude it, and amount is kept because nothing lists
        // it. The 8-character value becomes h, 6 stars, 2.
        Assert.Equal("{\"password\":\"h******2\",\"cardNo\":\"a****f\",\"city\":\"Ankara\",\"amount\":\"ten\"}", _masker.MaskSensitiveData(json));
        // The third argument adds amount to the masked set and the fourth excludes password; a
        // 3-character value becomes three stars with no letters kept.
        Assert.Equal("{\"password\":\"hunter22\",\"cardNo\":\"a****f\",\"city\":\"Ankara\",\"amount\":\"***\"}",
            _masker.MaskSensitiveData(json, false, ["amount"], ["password"]));
        Assert.Contains("<password>h******2</password>", _masker.MaskSensitiveData("<a><password>hunter22</password></a>", isXml: true));
    }

    [Fact]
    public void MaskProperties_masks_only_the_named_properties_at_any_depth()
    {
        // Names match case-insensitively at any depth, while an unnamed property with the same
        // value stays plain; blank names in the list match nothing.
        Assert.Equal("{\"a\":{\"note\":\"s****t\"},\"b\":\"secret\"}", _masker.MaskProperties("{\"a\":{\"note\":\"secret\"},\"b\":\"secret\"}", ["NOTE"]));
        Assert.Equal("{\"b\":\"secret\"}", _masker.MaskProperties("{\"b\":\"secret\"}", [" ", ""]));
    }

    [Fact]
    public void MaskJobPayloadForDisplay_masks_shared_parameters_whole_and_json_held_in_string_items()
    {
        // Everything under SharedParameters is masked whatever its name. Args items that are
        // strings holding JSON are parsed, masked by the sensitive rules and written back as
        // strings.
        var masked = _masker.MaskJobPayloadForDisplay("{\"SharedParameters\":{\"x\":\"s3cr3t\",\"y\":[\"abcd\"]},\"Args\":[\"{\\\"password\\\":\\\"hunter22\\\"}\"],\"other\":\"visible\"}");

        var node = System.Text.Json.Nodes.JsonNode.Parse(masked)!;
        Assert.Equal("{\"x\":\"s****t\",\"y\":[\"a**d\"]}", node["SharedParameters"]!.ToJsonString());
        Assert.Equal(("{\"password\":\"h******2\"}", "visible"), (node["Args"]![0]!.GetValue<string>(), node["other"]!.GetValue<string>()));
        // A SharedParameters array is masked item by item as well.
        Assert.Equal("{\"SharedParameters\":[\"s****t\"]}", _masker.MaskJobPayloadForDisplay("{\"SharedParameters\":[\"s3cr3t\"]}"));
    }

    [Fact]
    public void Query_strings_mask_sensitive_or_all_parameters()
    {
        // In a path with a query, only the sensitive parameter is masked and page stays as it is.
        Assert.Equal("/pay?token=a****f&page=2", _masker.MaskQueryStringSensitiveData("/pay?token=abcdef&page=2"));
        // Without a question mark the whole string is treated as the query. Skip names match
        // case-insensitively, an empty value stays empty, and the 5-character hello becomes h***o.
        Assert.Equal("a=h***o&b=world&c=", _masker.MaskAllQueryStringData("a=hello&b=world&c=", ["B"]));
    }

    [Fact]
    public void GetMaskedPropertyList_follows_a_settings_change()
    {
        // The effective list adds settings entries to the defaults and takes exclusions out:
        // cardNo comes from the settings and city is removed.
        Assert.Contains("cardNo", _masker.GetMaskedPropertyList());
        Assert.DoesNotContain("city", _masker.GetMaskedPropertyList());
        try
        {
            // This changes the shared static configuration, and the finally block puts cardNo back
            // for the tests that follow.
            Masking.Configuration["LoggerSettings:MaskedPropertyList:0"] = "iban2";
            Masking.Configuration.Reload();

            Assert.Contains("iban2", _masker.GetMaskedPropertyList());
            Assert.DoesNotContain("cardNo", _masker.GetMaskedPropertyList());
        }
        finally
        {
            Masking.Configuration["LoggerSettings:MaskedPropertyList:0"] = "cardNo";
            Masking.Configuration.Reload();
        }
    }

    [Fact]
    public void Malformed_input_comes_back_unchanged()
    {
        // Malformed JSON or XML is expected to come back from each entry point as it was given,
        // with no exception.
        Assert.Equal("{\"password\":", _masker.MaskAllData("{\"password\":"));
        Assert.Equal("<a><b></a>", _masker.MaskAllData("<a><b></a>", isXml: true));
        Assert.Equal("{\"password\":", _masker.MaskSensitiveData("{\"password\":"));
        Assert.Equal("[1,", _masker.MaskJobPayloadForDisplay("[1,"));
    }

    [Fact]
    public void MaskedPasswordConverter_masks_matching_paths_from_a_list_or_the_settings()
    {
        var value = new { password = "hunter22", passwordHash = "abcdefgh", pin = "12", note = "visible" };

        // passwordHash is masked as well, so a listed name also catches paths that contain it. The
        // 2-character pin becomes the redacted marker.
        Assert.Equal("{\"password\":\"h******2\",\"passwordHash\":\"a******h\",\"pin\":\"***REDACTED***\",\"note\":\"visible\"}",
            JsonConvert.SerializeObject(value, new MaskedPasswordConverter(["password", "pin"])));

        // In the settings form, only the names in MaskedPropertyList are masked.
        var settings = new ServiceCollection().Configure<LoggerSettings>(s => s.MaskedPropertyList = ["note"]).BuildServiceProvider();
        Assert.Equal("{\"password\":\"hunter22\",\"passwordHash\":\"abcdefgh\",\"pin\":\"12\",\"note\":\"v*****e\"}",
            JsonConvert.SerializeObject(value, new MaskedPasswordConverter(settings.GetRequiredService<Microsoft.Extensions.Options.IOptionsMonitor<LoggerSettings>>())));
    }

    [Fact]
    public void String_helpers_mask_the_middle_and_xml_elements()
    {
        // Expected results: an empty string and a 101-character string give the redacted marker, 3
        // characters give all stars, 6 characters keep both ends, and digits with a space and a
        // plus sign give the numeric marker.
        Assert.Equal(("***REDACTED***", "***", "a****f", "*#NUMERIC#*", "***REDACTED***"),
            ("".MaskMiddleOfString(), "abc".MaskMiddleOfString(), "abcdef".MaskMiddleOfString(), "+90 555".MaskMiddleOfString(), new string('x', 101).MaskMiddleOfString()));
        // Element names match case-insensitively, and the result comes back as re-indented XML.
        Assert.Equal("<a>\n  <Pwd>s****t</Pwd>\n  <b>plain</b>\n</a>", "<a><Pwd>secret</Pwd><b>plain</b></a>".MaskXmlElements(["pwd"]));
        // MaskAllXmlElements inverts the list, so every element except c is masked.
        Assert.Equal("<a>\n  <b>p***n</b>\n  <c>plain</c>\n</a>", "<a><b>plain</b><c>plain</c></a>".MaskAllXmlElements(["C"]));
    }
}

/// <summary>
/// xUnit makes a new instance for each test, so every test gets its own server, logger and header
/// context.
/// </summary>
public class HttpClientInspectorTests : IAsyncLifetime
{
    private const string Body = "{\"requestId\":\"r1\",\"name\":\"John Smith\",\"comment\":\"hello there\"}";
    private const string MaskedBody = "{\"requestId\":\"r1\",\"name\":\"J********h\",\"comment\":\"h*********e\"}";
    /// <summary>
    /// The text the inspectors log in place of a body whose logging is switched off.
    /// </summary>
    private const string Off = "#Content Logging Disabled#";

    private WebApplication _server = null!;
    private readonly FakeLogger _logger = new();
    private readonly FakeBaseHeaderContextAccessor _headers = new();

    public async Task InitializeAsync()
    {
        var builder = WebApplication.CreateSlimBuilder();
        // Port 0 lets the OS pick a free port; after start, _server.Urls reports the address that
        // was bound.
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        _server = builder.Build();
        // /echo returns the request body, /fail returns a fixed error body with status 500, and
        // /headers returns the headers it received as JSON.
        _server.MapPost("/echo", async (HttpRequest request) => Results.Text(await new StreamReader(request.Body).ReadToEndAsync(), "application/json"));
        _server.MapPost("/fail", () => Results.Text("{\"error\":\"bad\"}", "application/json", statusCode: 500));
        _server.MapGet("/headers", (HttpRequest request) => request.Headers.ToDictionary(h => h.Key, h => h.Value.ToString()));
        await _server.StartAsync();
    }

    public async Task DisposeAsync() => await _server.DisposeAsync();

    /// <summary>
    /// forwarding picks HttpClientInspector, which adds the caller's headers from the header
    /// context; otherwise HeaderNeutralHttpClientInspector is used. Each client gets a fresh trace
    /// accessor that starts at trace-1.
    /// </summary>
    private HttpClient Client(bool forwarding = false, string? address = null)
    {
        var trace = new FakeTraceContextAccessor();
        DelegatingHandler handler = forwarding
            ? new HttpClientInspector(_logger, new HttpContextAccessor(), trace, _headers, Masking.Masker)
            : new HeaderNeutralHttpClientInspector(_logger, new HttpContextAccessor(), trace, _headers, Masking.Masker);
        // A DelegatingHandler needs an inner handler to send the request on over the network.
        handler.InnerHandler = new HttpClientHandler();
        return new HttpClient(handler) { BaseAddress = new Uri(address ?? _server.Urls.First()) };
    }

    private static HttpRequestMessage Post(string path, params (string Name, string Value)[] headers)
    {
        var request = new HttpRequestMessage(HttpMethod.Post, path) { Content = new StringContent(Body, System.Text.Encoding.UTF8, "application/json") };
        foreach (var (name, value) in headers)
        {
            request.Headers.Add(name, value);
        }
        return request;
    }

    /// <summary>
    /// Reads a named property of AdditionalInfo by reflection and casts it to T; it throws if the
    /// property is missing.
    /// </summary>
    private static T Info<T>(LoggerInput input, string name) => (T)input.AdditionalInfo!.GetType().GetProperty(name)!.GetValue(input.AdditionalInfo)!;

    [Fact]
    public async Task A_call_gets_a_trace_id_and_is_logged_once_with_masked_headers()
    {
        using var client = Client();
        var response = await client.SendAsync(Post("/echo", ("X-Auth-Token", "abcdef123"), ("Authorization", "Bearer abcdef123")));
        // A trace id the caller sets is expected to be kept, not replaced.
        var pinned = await client.SendAsync(Post("/echo", ("X-TraceId", "mine")));

        var (level, input) = _logger.Entries.First();
        // Two calls give two entries, one per call, and a 200 is logged at Info.
        Assert.Equal(2, _logger.Entries.Count);
        Assert.Equal("Info", level);
        Assert.Equal(("POST", _server.Urls.First() + "/echo", 200, Body, Body), (input.HttpMethod, input.Url, input.StatusCode, input.ServiceRequest, input.ServiceResponse));
        Assert.True(input.ElapsedTime > TimeSpan.Zero && input.ServiceEndTime >= input.ServiceStartTime);
        var sent = Info<Dictionary<string, string>>(input, "ReqHeaders");
        // Token and Authorization headers are logged masked while X-TraceId shows trace-1. The
        // 9-character token keeps a and 3, and the 16-character Bearer value keeps B and 3.
        Assert.Equal(("trace-1", "a*******3", "B**************3"), (sent["X-TraceId"], sent["X-Auth-Token"], sent["Authorization"]));
        Assert.Equal("mine", Info<Dictionary<string, string>>(_logger.Entries.Last().Input, "ReqHeaders")["X-TraceId"]);
    }

    [Fact]
    public async Task Logging_headers_shape_the_logged_bodies()
    {
        using var client = Client();
        // Each case sends one logging type, plus optional exclude and include headers, and gives
        // the bodies expected in the log. The Nodes types mask using the all-data rules, with
        // requestId kept by settings. Request, Response and None log Off for the side they leave
        // out. Excluding both masked properties gives raw bodies, and an include list on All masks
        // only the property it names.
        var cases = new (string Type, string? Exclude, string? Include, string Request, string Response)[]
        {
            ("All", null, null, Body, Body),
            ("Request", null, null, Body, Off),
            ("Response", null, null, Off, Body),
            ("AllNodes", null, null, MaskedBody, MaskedBody),
            ("RequestNodes", null, null, MaskedBody, Off),
            ("ResponseNodes", null, null, Off, MaskedBody),
            ("MaskRequestRawResponse", null, null, MaskedBody, Body),
            ("MaskResponseRawRequest", null, null, Body, MaskedBody),
            ("None", null, null, Off, Off),
            ("AllNodes", "comment; name", null, Body, Body),
            ("All", null, "comment", MaskedBody.Replace("J********h", "John Smith"), MaskedBody.Replace("J********h", "John Smith")),
        };
        foreach (var (type, exclude, include, request, response) in cases)
        {
            var message = Post("/echo", ("D-ContentLoggingTypes", type));
            if (exclude != null) message.Headers.Add("D-Log-Mask-Exclude", exclude);
            if (include != null) message.Headers.Add("D-Log-Mask-Include", include);
            // The queue is cleared before each send so Assert.Single sees only this call's entry.
            _logger.Entries.Clear();

            await client.SendAsync(message);

            var input = Assert.Single(_logger.Entries).Input;
            // type is part of the tuple so that a failure shows which case broke.
            Assert.Equal((type, request, response), (type, input.ServiceRequest, input.ServiceResponse));
        }
    }

    [Fact]
    public async Task A_failed_status_is_logged_as_error_with_both_bodies()
    {
        using var client = Client();
        // Even with None, a failed status is logged at Error with both bodies in full.
        var response = await client.SendAsync(Post("/fail", ("D-ContentLoggingTypes", "None")));

        var (level, input) = Assert.Single(_logger.Entries);
        Assert.Equal(("Error", 500, Body, "{\"error\":\"bad\"}"), (level, input.StatusCode, input.ServiceRequest, input.ServiceResponse));
    }

    [Fact]
    public async Task A_send_that_throws_is_logged_as_error_502_and_rethrown()
    {
        // Port 1 refuses the connection, so the send throws before any response arrives.
        using var client = Client(address: "http://127.0.0.1:1");

        var error = await Assert.ThrowsAsync<HttpRequestException>(() => client.SendAsync(Post("/echo")));

        var (level, input) = Assert.Single(_logger.Entries);
        // The failure is logged as a 502 that carries the thrown exception and has Notify set, and
        // the same exception reaches the caller.
        Assert.Equal(("Error", 502, error, true), (level, input.StatusCode, input.Exception, input.Notify));
    }

    [Fact]
    public async Task HttpClientInspector_forwards_the_callers_headers_under_its_rules()
    {
        // A header context as a caller would leave it, with x-, dlf- and ndlf- prefixed
        // dictionaries.
        _headers.SetBaseHeaderContext(new BaseHeaderContext
        {
            XHeaders = new() { ["x-dlf-ApiLogicalName"] = "api1", ["X-Channel"] = "web", ["x-dapr-app-id"] = "svc", ["x-dlf-Content-Type"] = "text/plain" },
            DLFHeaders = new() { ["dlf-Tenant"] = "t1" },
            NDLFHeaders = new() { ["ndlf-Region"] = "eu", ["ndlf-dapr-x"] = "no" }
        });
        using var client = Client(forwarding: true);

        var first = new HttpRequestMessage(HttpMethod.Get, "/headers");
        first.Headers.Add("ApiLogicalName", "mine");
        first.Headers.Add("excluded-headers", "X-Channel");
        // Header names are compared case-insensitively, so the test does not depend on how their
        // case comes back in the echo.
        var seen = new Dictionary<string, string>(await (await client.SendAsync(first)).Content.ReadFromJsonAsync<Dictionary<string, string>>()!, StringComparer.OrdinalIgnoreCase);
        Assert.Equal(("mine", "t1"), (seen["ApiLogicalName"], seen["Tenant"]));
        // The request's own ApiLogicalName wins, and dlf headers arrive without their prefix. The
        // excluded-headers value removes X-Channel and is not itself sent. By default no ndlf
        // headers, no dapr headers and no Content-Type from the context go out.
        Assert.DoesNotContain(seen.Keys, k => k is "X-Channel" or "excluded-headers" or "Region" or "Content-Type" || k.Contains("dapr"));

        var second = new HttpRequestMessage(HttpMethod.Get, "/headers");
        // Setting include-ndlf-headers to true sends ndlf headers without their prefix, still
        // without dapr ones. With no caller value, ApiLogicalName comes from the context.
        second.Headers.Add("include-ndlf-headers", "true");
        seen = new Dictionary<string, string>(await (await client.SendAsync(second)).Content.ReadFromJsonAsync<Dictionary<string, string>>()!, StringComparer.OrdinalIgnoreCase);
        Assert.Equal(("api1", "web", "eu"), (seen["ApiLogicalName"], seen["X-Channel"], seen["Region"]));
        Assert.DoesNotContain(seen.Keys, k => k.Contains("dapr"));
    }

    /// <summary>
    /// Minimal IContentLoggingAware to feed ApplyContentLoggingHeaders.
    /// </summary>
    private class LoggingInput : IContentLoggingAware
    {
        public ContentLoggingType ContentLoggingType { get; set; }
        public List<string> MaskExcludeProperties { get; set; } = [];
        public List<string> MaskProperties { get; set; } = [];
    }

    [Fact]
    public void Content_logging_headers_are_applied_to_a_client_and_read_back_from_requests()
    {
        using var client = new HttpClient();
        client.ApplyContentLoggingHeaders(new LoggingInput { ContentLoggingType = ContentLoggingType.AllNodes, MaskExcludeProperties = ["a", "b"], MaskProperties = ["c"] });
        // The test expects the second apply to replace the type header and to keep the mask lists
        // from the first when the new lists are empty.
        client.ApplyContentLoggingHeaders(new LoggingInput { ContentLoggingType = ContentLoggingType.Response });

        var request = new HttpRequestMessage();
        // DefaultRequestHeaders only go out on a real send, so they are copied onto a bare request
        // for the readers.
        foreach (var header in client.DefaultRequestHeaders)
        {
            request.Headers.Add(header.Key, header.Value);
        }
        Assert.Equal(ContentLoggingType.Response, HttpClientInspectorHelper.GetContentLoggingType(request));
        Assert.Equal(["a", "b"], HttpClientInspectorHelper.GetExludedMaskedProperties(request));
        Assert.Equal(["c"], HttpClientInspectorHelper.GetIncludeMaskedProperties(request));

        request = new HttpRequestMessage();
        // A missing header, or one that does not parse, gives All.
        Assert.Equal(ContentLoggingType.All, HttpClientInspectorHelper.GetContentLoggingType(request));
        Assert.Empty(HttpClientInspectorHelper.GetExludedMaskedProperties(request));
        request.Headers.Add("D-ContentLoggingTypes", "bogus");
        request.Headers.Add("D-Log-Mask-Include", ["a; b;;c", "d"]);
        Assert.Equal(ContentLoggingType.All, HttpClientInspectorHelper.GetContentLoggingType(request));
        // Values split on semicolons across every header value, with pieces trimmed and empty ones
        // dropped, so "a; b;;c" and "d" give a, b, c, d.
        Assert.Equal(["a", "b", "c", "d"], HttpClientInspectorHelper.GetIncludeMaskedProperties(request));
    }
}
