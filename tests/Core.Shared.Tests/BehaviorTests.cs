/*
 * Drives a MediatR pipeline of the library's APM, logging and validation behaviors around a Ping
 * request whose name picks between a reply and three kinds of exception. The Elastic APM agent is
 * set up once per process with a sender that keeps spans and errors in memory, so the tests read
 * what would have been reported. Because that sender is shared, tests count from a saved total or
 * clear it first. Each test gets its own fake logger and trace accessor, and Mediator builds a
 * fresh container for every send.
 */
using System.Collections.Concurrent;
using Core.Shared.Behaviors;
using Core.Shared.Exceptions;
using Core.Shared.Interfaces;
using Core.Shared.Logger;
using Elastic.Apm;
using Elastic.Apm.Api;
using Elastic.Apm.Report;
using FluentValidation;
using MediatR;
using Microsoft.Extensions.DependencyInjection;

namespace Core.Shared.Tests;

public record Ping(string Name) : IRequest<string>;

public class PingHandler : IRequestHandler<Ping, string>
{
    /// <summary>
    /// Shared by every test and thread, so it is raised with Interlocked and checked as a
    /// difference from a saved value.
    /// </summary>
    public static int Calls;

    public Task<string> Handle(Ping request, CancellationToken cancellationToken)
    {
        Interlocked.Increment(ref Calls);
        // "business" marks its exception for APM through CaptureToApm, "captured" through its
        // IApmCaptureException flag, and "plain" through neither.
        return request.Name switch
        {
            "business" => throw new BusinessException("BAD", "business rule").CaptureToApm(),
            "captured" => throw new CapturedFailure(),
            "plain" => throw new InvalidOperationException("plain"),
            _ => Task.FromResult("pong " + request.Name)
        };
    }
}

public class CapturedFailure() : Exception("captured"), IApmCaptureException
{
    public bool CaptureException2Apm { get; set; } = true;
}

public class NameRequired : AbstractValidator<Ping>
{
    public NameRequired() => RuleFor(p => p.Name).NotEmpty();
}

public class NameLowerCase : AbstractValidator<Ping>
{
    /// <summary>
    /// An empty name breaks both rules: NotEmpty, and this pattern, which needs at least one
    /// lower-case letter.
    /// </summary>
    public NameLowerCase() => RuleFor(p => p.Name).Matches("^[a-z]+$");
}

/// <summary>
/// Stands where the APM server would be: the agent hands it what it records.
/// </summary>
public class RecordingPayloadSender : IPayloadSender
{
    public ConcurrentQueue<ISpan> Spans { get; } = new();
    public ConcurrentQueue<IError> Errors { get; } = new();

    public void QueueError(IError error) => Errors.Enqueue(error);
    /// <summary>
    /// Metrics and transactions are dropped; the tests read only spans and errors.
    /// </summary>
    public void QueueMetrics(IMetricSet metrics) { }
    public void QueueSpan(ISpan span) => Spans.Enqueue(span);
    public void QueueTransaction(ITransaction transaction) { }
}

public class BehaviorTests
{
    private static readonly RecordingPayloadSender Sender = new();
    private readonly FakeLogger _logger = new();
    private readonly FakeTraceContextAccessor _trace = new();

    static BehaviorTests()
    {
        // Set before Agent.Setup so the agent reads them: no remote configuration, no cloud
        // metadata lookup and no metric collection.
        Environment.SetEnvironmentVariable("ELASTIC_APM_CENTRAL_CONFIG", "false");
        Environment.SetEnvironmentVariable("ELASTIC_APM_CLOUD_PROVIDER", "none");
        Environment.SetEnvironmentVariable("ELASTIC_APM_METRICS_INTERVAL", "0s");
        // The static constructor runs once per process, which Agent.Setup needs, since the agent
        // can be set up only once.
        Agent.Setup(new AgentComponents(payloadSender: Sender));
    }

    private IMediator Mediator(bool validators = true)
    {
        var services = new ServiceCollection();
        services.AddSingleton<ILogger>(_logger);
        services.AddSingleton<ITraceContextAccessor>(_trace);
        services.AddMediatR(cfg =>
        {
            cfg.RegisterServicesFromAssemblyContaining<PingHandler>();
            // Behaviors wrap in the order they are added, so APM is outermost and validation runs
            // last, right before the handler.
            cfg.AddOpenBehavior(typeof(ApmPipelineBehavior<,>));
            cfg.AddOpenBehavior(typeof(LoggingBehavior<,>));
            cfg.AddOpenBehavior(typeof(ValidationBehavior<,>));
        });
        // Without validators the validation behavior has nothing to check, which lets an empty
        // name reach the handler.
        if (validators)
        {
            services.AddTransient<IValidator<Ping>, NameRequired>();
            services.AddTransient<IValidator<Ping>, NameLowerCase>();
        }
        return services.BuildServiceProvider().GetRequiredService<IMediator>();
    }

    [Fact]
    public async Task Validators_failures_are_thrown_together_before_the_handler()
    {
        var calls = PingHandler.Calls;

        Assert.Equal("pong ", await Mediator(validators: false).Send(new Ping("")));
        Assert.Equal("pong abc", await Mediator().Send(new Ping("abc")));
        var error = await Assert.ThrowsAsync<ValidationException>(() => Mediator().Send(new Ping("")));

        // Sorted so the result does not depend on validator order; both codes in one exception
        // show that the failures are thrown together.
        Assert.Equal(["NotEmptyValidator", "RegularExpressionValidator"], error.Errors.Select(e => e.ErrorCode).Order());
        // Only the first two sends reached the handler: 2 more calls, not 3.
        Assert.Equal(calls + 2, PingHandler.Calls);
    }

    [Fact]
    public async Task Logging_wraps_the_handler()
    {
        await Mediator().Send(new Ping("abc"));

        // One entry names the request type before the handler runs, the other the response type
        // after, here Ping and String.
        Assert.Equal(["Handling Ping", "Handled String"], _logger.Entries.Select(e => e.Input.Message));
    }

    [Fact]
    public async Task Without_a_transaction_requests_pass_straight_through()
    {
        var spans = Sender.Spans.Count;

        Assert.Null(ElasticTransactionContext.Transaction);
        await Assert.ThrowsAsync<InvalidOperationException>(() => Mediator().Send(new Ping("plain")));

        // Measured against the saved count, so spans from other tests do not matter.
        Assert.Equal(spans, Sender.Spans.Count);
        Assert.DoesNotContain(_logger.Entries, e => e.Level == "Error");
    }

    [Fact]
    public async Task Inside_a_transaction_a_span_is_recorded_labelled_and_exceptions_captured()
    {
        // StartTransaction makes this the current transaction, which ElasticTransactionContext
        // then returns.
        var transaction = Agent.Tracer.StartTransaction("test", "request");
        try
        {
            Assert.Same(transaction, ElasticTransactionContext.Transaction);
            // Clearing the shared queues lets the counts below start from zero.
            Sender.Spans.Clear();
            Sender.Errors.Clear();

            await Mediator().Send(new Ping("abc"));
            var span = Assert.Single(Sender.Spans);
            Assert.Equal(("Ping", "zenritor-mediatr"), (span.Name, span.Type));
            Assert.True(transaction.TryGetLabel<string>("X-TraceId", out var traceId) && traceId == "trace-1");

            await Assert.ThrowsAsync<BusinessException>(() => Mediator(validators: false).Send(new Ping("business")));
            await Assert.ThrowsAsync<CapturedFailure>(() => Mediator(validators: false).Send(new Ping("captured")));
            Assert.True(_trace.Context.ApmExceptionCaptured);
            // Reset so the two sends below can show that they leave the flag unset.
            _trace.Context.ApmExceptionCaptured = false;
            await Assert.ThrowsAsync<ValidationException>(() => Mediator().Send(new Ping("")));
            await Assert.ThrowsAsync<InvalidOperationException>(() => Mediator().Send(new Ping("plain")));

            Assert.False(_trace.Context.ApmExceptionCaptured);
            // One span per send, failing or not: the "abc" send plus four failing ones, 1 + 4 = 5.
            Assert.Equal(5, Sender.Spans.Count);
            // Only the two marked exceptions reach APM, in send order: the business one as
            // handled, CapturedFailure as unhandled.
            Assert.Equal([("business rule", true), ("captured", false)], Sender.Errors.Select(e => (e.Exception.Message, e.Exception.Handled)));
            // Each of the four failing sends logs one Error entry that carries its exception.
            Assert.Equal(4, _logger.Entries.Count(e => e.Level == "Error" && e.Input.Exception != null));
        }
        finally
        {
            // Ending it in finally means a failed assertion does not leave the transaction open.
            transaction.End();
        }
    }
}
