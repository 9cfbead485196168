/*
 * Logs one line before the rest of the pipeline runs and one line after it.
 */
using MediatR;
using Core.Shared.Logger;
using Core.Shared.Interfaces;

namespace Core.Shared.Behaviors;

public class LoggingBehavior<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse>
 where TRequest : IRequest<TResponse>
{
    private readonly ILogger _logger;

    public LoggingBehavior(ILogger logger)
    {
        _logger = logger;
    }

    public async Task<TResponse> Handle(TRequest request,
        RequestHandlerDelegate<TResponse> next,
        CancellationToken cancellationToken)
    {
        _logger.Info(new LoggerInput { Message = "Handling " + typeof(TRequest).Name });
        var result = await next();
        // This line uses the response type's name, not the request's; if next throws, no "Handled"
        // line is written.
        _logger.Info(new LoggerInput { Message = "Handled " + typeof(TResponse).Name });

        return result;
    }
}
