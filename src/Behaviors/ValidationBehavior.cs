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
			var context = new ValidationContext<TRequest>(request);

			// All validators run concurrently on one shared context, and their failures are
			// combined.
			var validationResults = await Task.WhenAll(
				validators.Select(v => v.ValidateAsync(context, cancellationToken))
			);
			
			var failures = validationResults
				.SelectMany(r => r.Errors)
				.Where(f => f != null)
				.ToList();

			// Any failure throws FluentValidation's ValidationException before the handler runs.
			if (failures.Count != 0)
			{
				throw new ValidationException(failures);
			}
		}

		return await next();
	}
}
