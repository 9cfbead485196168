/*
 * Wraps Hangfire job creation behind one interface: fire-and-forget enqueueing, scheduling by time
 * or delay, continuations after a parent job, recurring jobs by cron expression, and deleting or
 * requeueing by job id. Every job is passed as an expression tree, so Hangfire can store the
 * target method and its arguments instead of a delegate. The overloads cover four call shapes:
 * sync or async, each with or without a resolved T instance. Each method has a Dynamic twin with
 * the same parameters.
 */
using Hangfire;
using Hangfire.Common;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Core.Shared.Interfaces;

public interface IJobService
{
    /// <summary>
    /// Creates the recurring job under name, or updates it if that name exists. cronExp sets the
    /// schedule, and jobFilters attaches extra Hangfire filters to the job.
    /// </summary>
    void AddOrUpdateRecurringJob<T>(string name, Expression<Action<T>> methodCall, string cronExp, string queueName = "default", IEnumerable<JobFilterAttribute> jobFilters = null);
    void AddOrUpdateRecurringJob(string name, Expression<Action> methodCall, string cronExp, string queueName = "default", IEnumerable<JobFilterAttribute> jobFilters = null);
    /// <summary>
    /// parentId names the job this continuation waits on. The continuation goes to queueName, or to
    /// the default queue if none is given.
    /// </summary>
    string ContinueJobWith<T>(string parentId, Expression<Action<T>> methodCall, string queueName = "default");
    string ContinueJobWithDynamic<T>(string parentId, Expression<Action<T>> methodCall, string queueName = "default");
    string ContinueJobWith(string parentId, Expression<Action> methodCall, string queueName = "default");
    string ContinueJobWithDynamic(string parentId, Expression<Action> methodCall, string queueName = "default");
    string ContinueJobWith<T>(string parentId, Expression<Func<T, Task>> methodCall, string queueName = "default");
    string ContinueJobWithDynamic<T>(string parentId, Expression<Func<T, Task>> methodCall, string queueName = "default");
    string ContinueJobWith(string parentId, Expression<Func<Task>> methodCall, string queueName = "default");
    string ContinueJobWithDynamic(string parentId, Expression<Func<Task>> methodCall, string queueName = "default");
    /// <summary>
    /// Removes a background job by id. The second overload also names the state the job is expected
    /// to leave.
    /// </summary>
    bool Delete(string jobId);
    bool Delete(string jobId, string fromState);
    /// <summary>
    /// Removes a recurring job by the name given to AddOrUpdateRecurringJob.
    /// </summary>
    void DeleteRecurringJob(string name);
    string Enqueue<T>(Expression<Action<T>> methodCall);
    string EnqueueDynamic<T>(Expression<Action<T>> methodCall);
    /// <summary>
    /// Queue templates are filled from the method's own arguments by position, so {0} here is
    /// queueName.
    /// </summary>
    [Queue("{0}")]
    string Enqueue<T>(string queueName, Expression<Action<T>> methodCall);
    [Queue("{0}")]
    string EnqueueDynamic<T>(string queueName, Expression<Action<T>> methodCall);
    /// <summary>
    /// {1} is jobName, used as the display name, and {2} is queueName.
    /// </summary>
    [DisplayName("{1}")]
    [Queue("{2}")]
    string Enqueue<T>(Expression<Action<T>> methodCall, string jobName, string queueName = "default");
    [DisplayName("{1}")]
    [Queue("{2}")]
    string EnqueueDynamic<T>(Expression<Action<T>> methodCall, string jobName, string queueName = "default");
    /// <summary>
    /// The parameterless Action and Func&lt;Task&gt; forms carry no T, so the whole call is written
    /// inside the lambda.
    /// </summary>
    string Enqueue(Expression<Action> methodCall);
    string EnqueueDynamic(Expression<Action> methodCall);
    [Queue("{0}")]
    string Enqueue(string queueName, Expression<Action> methodCall);
    [Queue("{0}")]
    string EnqueueDynamic(string queueName, Expression<Action> methodCall);
    /// <summary>
    /// Unlike the generic named overloads, these have only a queue template and no display-name
    /// template.
    /// </summary>
    [Queue("{2}")]
    string Enqueue(Expression<Action> methodCall, string jobName, string queueName = "default");
    [Queue("{2}")]
    string EnqueueDynamic(Expression<Action> methodCall, string jobName, string queueName = "default");
    /// <summary>
    /// The Func&lt;Task&gt; forms let the job method be async.
    /// </summary>
    string Enqueue<T>(Expression<Func<T, Task>> methodCall);
    string EnqueueDynamic<T>(Expression<Func<T, Task>> methodCall);
    [Queue("{0}")]
    string Enqueue<T>(string queueName, Expression<Func<T, Task>> methodCall);
    [Queue("{0}")]
    string EnqueueDynamic<T>(string queueName, Expression<Func<T, Task>> methodCall);
    [DisplayName("{1}")]
    [Queue("{2}")]
    string Enqueue<T>(Expression<Func<T, Task>> methodCall, string jobName, string queueName = "default");
    [DisplayName("{1}")]
    [Queue("{2}")]
    string EnqueueDynamic<T>(Expression<Func<T, Task>> methodCall, string jobName, string queueName = "default");
    /// <summary>
    /// The queue template again takes position 0, which is queueName.
    /// </summary>
    [Queue("{0}")]
    string Enqueue(string queueName, Expression<Func<Task>> methodCall);
    [Queue("{0}")]
    string EnqueueDynamic(string queueName, Expression<Func<Task>> methodCall);
    string Enqueue(Expression<Func<Task>> methodCall);
    string EnqueueDynamic(Expression<Func<Task>> methodCall);
    [DisplayName("{1}")]
    [Queue("{2}")]
    string Enqueue(Expression<Func<Task>> methodCall, string jobName, string queueName = "default");
    [DisplayName("{1}")]
    [Queue("{2}")]
    string EnqueueDynamic(Expression<Func<Task>> methodCall, string jobName, string queueName = "default");
    /// <summary>
    /// Puts an existing job back into a queue by id. Like Delete, the second overload also names
    /// the expected current state.
    /// </summary>
    bool Requeue(string jobId);
    bool Requeue(string jobId, string fromState);
    /// <summary>
    /// The DateTimeOffset overloads run the job at a fixed moment, while the TimeSpan overloads
    /// delay it from the time of the call.
    /// </summary>
    string Schedule<T>(Expression<Action<T>> methodCall, DateTimeOffset enqueueAt, string queueName = "default");
    string ScheduleDynamic<T>(Expression<Action<T>> methodCall, DateTimeOffset enqueueAt, string queueName = "default");
    string Schedule<T>(Expression<Action<T>> methodCall, TimeSpan delay, string queueName = "default");
    string ScheduleDynamic<T>(Expression<Action<T>> methodCall, TimeSpan delay, string queueName = "default");
    string Schedule(Expression<Action> methodCall, DateTimeOffset enqueueAt, string queueName = "default");
    string ScheduleDynamic(Expression<Action> methodCall, DateTimeOffset enqueueAt, string queueName = "default");
    string Schedule(Expression<Action> methodCall, TimeSpan delay, string queueName = "default");
    string ScheduleDynamic(Expression<Action> methodCall, TimeSpan delay, string queueName = "default");
    string Schedule<T>(Expression<Func<T, Task>> methodCall, DateTimeOffset enqueueAt, string queueName = "default");
    string ScheduleDynamic<T>(Expression<Func<T, Task>> methodCall, DateTimeOffset enqueueAt, string queueName = "default");
    string Schedule<T>(Expression<Func<T, Task>> methodCall, TimeSpan delay, string queueName = "default");
    string ScheduleDynamic<T>(Expression<Func<T, Task>> methodCall, TimeSpan delay, string queueName = "default");
    string Schedule(Expression<Func<Task>> methodCall, DateTimeOffset enqueueAt, string queueName = "default");
    string ScheduleDynamic(Expression<Func<Task>> methodCall, DateTimeOffset enqueueAt, string queueName = "default");
    string Schedule(Expression<Func<Task>> methodCall, TimeSpan delay, string queueName = "default");
    string ScheduleDynamic(Expression<Func<Task>> methodCall, TimeSpan delay, string queueName = "default");
}
