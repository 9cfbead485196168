/*
 * Hosts the library's controller base classes in an in-memory ASP.NET Core server and posts to
 * them through a test client, checking routes, body binding, environment checks, model error
 * logging and MediatR sending. InitializeAsync sets ASPNETCORE_ENVIRONMENT to Testing and points
 * StaticAppLogger at a fresh fake logger before each test; DisposeAsync restores the variable.
 * Each request gets a new controller, so controllers record what they receive in static lists and
 * tests read the last entry. The final test checks IntegrationEvent defaults and a Newtonsoft
 * round trip without HTTP.
 */
using System.ComponentModel.DataAnnotations;
using System.Net;
using System.Net.Http.Json;
using System.Text;
using Asp.Versioning;
using Core.Shared.API;
using Core.Shared.Converters;
using Core.Shared.Exceptions;
using Core.Shared.Logger;
using Core.Shared.Models;
using MediatR;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;

namespace Core.Shared.Tests;

public record OrderPlaced : IntegrationEvent
{
    /// <summary>
    /// The range makes an OrderId of 0 a model error, which the invalid event test relies on.
    /// </summary>
    [Range(1, 100)]
    public int OrderId { get; set; }
}

public record OrderShipped : IntegrationEvent
{
    [Range(1, 100)]
    public int OrderId { get; set; }
}

public class PaymentReceived
{
    [Range(1, 100)]
    public int Amount { get; set; }
}

public class OrderPlacedController : BaseIntegrationEventController<OrderPlaced, string>
{
    public override Task<string> ExecuteAsync(OrderPlaced request, CancellationToken cancellationToken = default)
    {
        // This checks the event's own environment value; the posted JSON carries only OrderId, so
        // a posted event keeps the Testing value it got at construction and passes whatever the
        // header says.
        CheckEnvironment(request);
        // Only reports whether the header matches, without throwing, which gives "other" for a
        // Production header.
        var same = EnvironmentValueControl(Request.Headers["X-Environment"].ToString());
        return Task.FromResult($"order {request.OrderId} {(same ? "same" : "other")}");
    }
}

public class OrderShippedController : BaseIntegrationEventController<OrderShipped>
{
    /// <summary>
    /// Static because MVC creates a new controller per request; the list is shared across tests, so
    /// they read Last().
    /// </summary>
    public static readonly List<OrderShipped> Received = [];

    public override Task ExecuteAsync(OrderShipped request, CancellationToken cancellationToken = default)
    {
        // Throws OkStatusCodeException when the header differs from the machine's environment, as
        // the Production post expects.
        CheckEnvironmentValue(Request.Headers["X-Environment"].ToString());
        Received.Add(request);
        return Task.CompletedTask;
    }
}

public class PaymentReceivedController : BaseRawIntegrationEventController<PaymentReceived>
{
    public static readonly List<int> Amounts = [];

    public override Task ExecuteAsync([FromBody] PaymentReceived request, CancellationToken cancellationToken = default)
    {
        Amounts.Add(request.Amount);
        return Task.CompletedTask;
    }
}

public class PaymentEnvelopeController : BaseEnvelopedRawIntegrationEventController<PaymentReceived>
{
    public static readonly List<(string? Topic, int Amount)> Received = [];

    public override Task ExecuteAsync([FromBody] RawIntegrationEvent<PaymentReceived> request, CancellationToken cancellationToken = default)
    {
        // Data is decoded from data_base64 of the posted envelope, and Topic comes from its topic
        // field.
        Received.Add((request.Topic, request.Data!.Amount));
        return Task.CompletedTask;
    }
}

public class PingController : VersionNeutralApiController
{
    [HttpGet("{name}")]
    public async Task<string[]> Get(string name) => [await Sender.Send(new Ping(name)), await Mediator.Send(new Ping(name + "!"))];
}

[ApiVersion("2.0")]
public class VersionedPingController : VersionedApiController
{
    [HttpGet("{name}")]
    public Task<string> Get(string name) => Sender.Send(new Ping(name));
}

public class ControllerTests : IAsyncLifetime
{
    private readonly FakeLogger _logger = new();
    private WebApplication _app = null!;
    private HttpClient _client = null!;
    private string? _environment;

    public async Task InitializeAsync()
    {
        _environment = Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT");
        // The variable is process-wide and is read by the environment checks and by
        // IntegrationEvent's defaults; the old value is saved so DisposeAsync can restore it.
        Environment.SetEnvironmentVariable("ASPNETCORE_ENVIRONMENT", "Testing");
        // No ILogger is registered in the container, so the entries the tests read arrive through
        // this static hook; a fresh fake per test keeps the counts per test.
        StaticAppLogger.Logger = _logger;
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseTestServer();
        // The controllers are in the test assembly, which is not the entry assembly, so it is
        // added as an application part for discovery.
        builder.Services.AddControllers().AddApplicationPart(typeof(ControllerTests).Assembly);
        // Assuming a default version lets requests that name no version still be routed.
        builder.Services.AddApiVersioning(o => o.AssumeDefaultVersionWhenUnspecified = true).AddMvc();
        // Only handlers are registered, with no behaviors, so sends go straight to PingHandler.
        builder.Services.AddMediatR(cfg => cfg.RegisterServicesFromAssemblyContaining<ControllerTests>());
        _app = builder.Build();
        _app.MapControllers();
        await _app.StartAsync();
        _client = _app.GetTestClient();
    }

    public async Task DisposeAsync()
    {
        await _app.DisposeAsync();
        Environment.SetEnvironmentVariable("ASPNETCORE_ENVIRONMENT", _environment);
    }

    private Task<HttpResponseMessage> PostAsync(string path, object body, string environment = "Testing", string contentType = "application/json")
    {
        // System.Text.Json writes the anonymous object's property names as declared, so OrderId
        // and the lower-case cloud event fields reach the server as spelled.
        var request = new HttpRequestMessage(HttpMethod.Post, path) { Content = new StringContent(System.Text.Json.JsonSerializer.Serialize(body), Encoding.UTF8, contentType) };
        // Every post carries X-Environment, Testing by default, for the environment checks.
        request.Headers.Add("X-Environment", environment);
        return _client.SendAsync(request);
    }

    [Fact]
    public async Task Integration_events_reach_ExecuteAsync_and_environment_checks_compare_with_the_machine()
    {
        // A Testing header matches the machine and gives "same"; Production gives "other", yet
        // both calls succeed.
        Assert.Equal("order 7 same", await (await PostAsync("integration-events/OrderPlaced", new { OrderId = 7 })).Content.ReadFromJsonAsync<string>());
        Assert.Equal("order 7 other", await (await PostAsync("integration-events/OrderPlaced", new { OrderId = 7 }, "Production")).Content.ReadFromJsonAsync<string>());

        Assert.Equal(HttpStatusCode.OK, (await PostAsync("integration-events/OrderShipped", new { OrderId = 8 })).StatusCode);
        Assert.Equal(8, OrderShippedController.Received.Last().OrderId);
        // With no exception handling middleware, the test server passes the controller's exception
        // on to the client call; its status code is OK even though the request failed.
        var mismatch = await Assert.ThrowsAsync<OkStatusCodeException>(() => PostAsync("integration-events/OrderShipped", new { OrderId = 9 }, "Production"));
        Assert.Equal((HttpStatusCode.OK, "ENVIRONMENT_NOT_MATCHED"), (mismatch.StatusCode, mismatch.Code));

        // The event takes its environment when it is built: created under Staging, it fails the
        // check once the machine is back on Testing.
        Environment.SetEnvironmentVariable("ASPNETCORE_ENVIRONMENT", "Staging");
        var stagingEvent = new OrderPlaced();
        Environment.SetEnvironmentVariable("ASPNETCORE_ENVIRONMENT", "Testing");
        Assert.Equal("ENVIRONMENT_NOT_MATCHED", Assert.Throws<OkStatusCodeException>(() => new OrderPlacedController().CheckEnvironment(stagingEvent)).Code);
    }

    [Fact]
    public async Task Invalid_events_still_reach_ExecuteAsync_and_their_model_errors_are_logged()
    {
        // A range error does not stop the request: OrderId 0 still reaches ExecuteAsync.
        Assert.Equal("order 0 same", await (await PostAsync("integration-events/OrderPlaced", new { OrderId = 0 })).Content.ReadFromJsonAsync<string>());
        Assert.Equal(HttpStatusCode.OK, (await PostAsync("integration-events/OrderShipped", new { OrderId = 0 })).StatusCode);
        Assert.Equal(0, OrderShippedController.Received.Last().OrderId);
        Assert.Equal(HttpStatusCode.OK, (await PostAsync("raw-payload-integration-events/PaymentReceived", new { Amount = 0 })).StatusCode);

        // Three invalid posts but two entries: the two IntegrationEvent controllers each log their
        // model error, while the raw payload post is expected to log nothing.
        Assert.Equal(2, _logger.Entries.Count);
        Assert.All(_logger.Entries, e => Assert.Contains("must be between 1 and 100", e.Input.Exception!.Message));
        // The entry's message names the controller that received the invalid event.
        Assert.Contains("OrderPlacedController", _logger.Entries.First().Input.Message);
    }

    [Fact]
    public async Task Raw_and_cloudevent_payloads_bind_to_the_request_type()
    {
        await PostAsync("raw-payload-integration-events/PaymentReceived", new { Amount = 12 });
        Assert.Equal(12, PaymentReceivedController.Amounts.Last());

        // The POST the Dapr sidecar makes for a raw payload subscription.
        var envelope = new
        {
            id = "e1", source = "payments", type = "com.dapr.event.sent", specversion = "1.0", datacontenttype = "application/json",
            pubsubname = "pubsub", topic = "payments", data_base64 = Convert.ToBase64String("{\"Amount\":42}"u8.ToArray())
        };
        // The cloud event content type is sent with data_base64 holding the payload; the
        // controller is expected to see the decoded Amount and the envelope's topic.
        var response = await PostAsync("raw-cloudevent-integration-events/PaymentEnvelope", envelope, contentType: "application/cloudevents+json");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal(("payments", 42), PaymentEnvelopeController.Received.Last());
    }

    [Fact]
    public async Task Api_controllers_answer_at_their_routes_and_send_through_MediatR()
    {
        // PingController answers at api/Ping with no version, VersionedPingController at
        // api/v2/VersionedPing.
        Assert.Equal(["pong ab", "pong ab!"], await _client.GetFromJsonAsync<string[]>("api/Ping/ab"));
        Assert.Equal("pong cd", await _client.GetFromJsonAsync<string>("api/v2/VersionedPing/cd"));
    }

    [Fact]
    public void IntegrationEvent_defaults_come_from_the_running_service()
    {
        var before = DateTime.UtcNow;
        var placed = new OrderPlaced();
        // The named constructor sets the pub/sub name, topic and controller name, as the assertion
        // below checks.
        var named = new IntegrationEvent("pubsub", "orders", "OrderPlaced");

        Assert.NotEqual(Guid.Empty, placed.IntegrationEventId);
        Assert.NotEqual(placed.IntegrationEventId, named.IntegrationEventId);
        // CreationDate is taken in UTC at construction, so it falls between the two clock reads.
        Assert.InRange(placed.CreationDate, before, DateTime.UtcNow);
        Assert.Equal(("Testing", EnvironmentExtension.GetServiceName(false)), (placed.EnvironmentValue, placed.ServiceName));
        // ToString gives the service name and the event type name, each in square brackets.
        Assert.Equal($"[{placed.ServiceName}]-[OrderPlaced]", placed.ToString());
        Assert.Equal(("pubsub", "orders", "OrderPlaced"), (named.PubsubName, named.TopicName, named.ControllerName));
        // After a Newtonsoft round trip with PrivatePropertyConverter, the event must keep the
        // sender's id, date and topic rather than fresh values from its constructor.
        var received = JsonConvert.DeserializeObject<IntegrationEvent>(JsonConvert.SerializeObject(named), new JsonSerializerSettings { ContractResolver = new PrivatePropertyConverter() })!;
        Assert.Equal((named.IntegrationEventId, named.CreationDate, "orders"), (received.IntegrationEventId, received.CreationDate, received.TopicName));
    }
}
