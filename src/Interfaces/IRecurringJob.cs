/*
 * Describes a recurring job by its cron schedule, name, queue, retry count and run rules. RunAsync
 * executes it with an optional Hangfire perform context, job name and cancellation token.
 */
using Hangfire.Server;
using System.Threading;

namespace Core.Shared.Interfaces;

public interface IRecurringJob : IScopedService
{
    string CronExpression { get; set; }
    string Name { get; set; }
    string QueueName { get; set; }
    bool OnlyRunInMainModule { get; set; }
    bool DeleteAfterExecution { get; set; }
    int RetryAttempts { get; set; }   

    Task RunAsync(PerformContext context = null, string jobName = null,CancellationToken cancellationToken = default);
}
