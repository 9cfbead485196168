/*
 * Wraps each MediatR request in an Elastic APM span named after the request type, but only when an
 * APM transaction is already active; otherwise the request runs untouched. The trace id from the
 * trace context accessor is added to the transaction as a label. On failure it may capture the
 * exception to APM and flag the shared trace context, then logs and rethrows.
 */
using Core.Shared.Exceptions;
using Core.Shared.Interfaces;
using Core.Shared.Logger;
using MediatR;
using FluentValidation;

namespace Core.Shared.Behaviors;

public class ApmPipelineBehavior<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse>
 where TRequest : IRequest<TResponse>
{
	private readonly ITraceContextAccessor _traceContextAccessor;
	private readonly ILogger _logger;

	public ApmPipelineBehavior(ITraceContextAccessor traceContextAccessor, ILogger logger)
	{
		_traceContextAccessor = traceContextAccessor;
		_logger = logger;
	}

	public async Task<TResponse> Handle(TRequest request,
		RequestHandlerDelegate<TResponse> next,
		CancellationToken cancellationToken)
	{
		var transaction = ElasticTransactionContext.Transaction;
		if (transaction == null)
		{
			return await next();
		}

		var span = transaction.StartSpan(typeof(TRequest).Name, "zenritor-mediatr");
		try
		{
			var traceContext = _traceContextAccessor.GetTraceContext();
			var traceId = traceContext?.TraceId;

			if (!string.IsNullOrWhiteSpace(traceId))
			{
				transaction.SetLabel("X-TraceId", traceId);
			}

			return await next();
		}
		catch (Exception ex)
		{
			// The listed validation and domain exception types are reported as handled; any other
			// capturable exception is reported as unhandled.
			var shouldReport = ex is CustomException or ForaException or System.ComponentModel.DataAnnotations.ValidationException or FluentValidation.ValidationException;
			// Only exceptions that opt in through CaptureException2Apm are sent to APM; every
			// exception is still logged below.
			if (ex is IApmCaptureException { CaptureException2Apm: true })
			{
				span.CaptureException(ex, isHandled: shouldReport);

				var traceContext = _traceContextAccessor.GetTraceContext();
				if (traceContext != null)
				{
					// Marks the shared trace context so later code can see that this exception has
					// already been captured.
					traceContext.ApmExceptionCaptured = true;
				}
			}

			_logger.LogError(ex, "An exception occurred while executing request {RequestName}", typeof(TRequest).Name);

			throw;
		}
		finally
		{
			// Ending the span in finally closes it on success, on failure and on cancellation
			// alike.
			span.End();
		}
	}
}
