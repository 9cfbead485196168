/*
 * Runs every registered FluentValidation validator for the request before the handler. Any failure
 * stops the pipeline with one ValidationException.
 */
using FluentValidation;
using MediatR;

namespace Core.Shared.Behaviors;

public class ValidationBehavior<TRequest, TResponse>(IEnumerable<IValidator<TRequest>> validators) 
	: IPipelineBehavior<TRequest, TResponse> where TRequest : IRequest<TResponse>
{
	public async Task<TResponse> Handle(TRequest request, RequestHandlerDelegate<TResponse> next, 
		CancellationToken cancellationToken)
	{
		// With no validators registered, the request goes straight to the handler.
		if (validators.Any())
		{
			// All validators run concurrently, each on its own context, so every failure is
			// combined once.
			var validationResults = await Task.WhenAll(
				validators.Select(v => v.ValidateAsync(new ValidationContext<TRequest>(request), cancellationToken))
			);
			
			var failures = validationResults
				.SelectMany(r => r.Errors)
				.Where(f => f != null)
				.ToList();

			if (failures.Count != 0)
			{
				// The handler is never called when any validator reports a failure.
				throw new ValidationException(failures);
			}
		}

		return await next();
	}
}
