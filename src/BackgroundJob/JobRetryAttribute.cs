namespace Core.Shared.BackgroundJob;

using Hangfire;
using Hangfire.Client;
using Hangfire.Common;
using Hangfire.States;
using Hangfire.Storage;
using Newtonsoft.Json;
using System;

/// <summary>
/// Retry settings carried as a job filter; ExceptOn and OnlyOn are exception type lists, each read
/// and written under one lock.
/// </summary>
[AttributeUsage(AttributeTargets.All, Inherited = true)]
public class JobRetryAttribute : JobFilterAttribute
{
    private readonly object _lockObject = new object();

    private Type[] _exceptOn;
    private Type[] _onlyOn;

    /// <summary>
    /// New instance of JobRetryAttribute.
    /// Default onAttemptsExceeded action is <see cref="AttemptsExceededAction.Fail"/>
    /// </summary>
    public JobRetryAttribute()
    {
        // Failing the job is the default action once attempts are used up.
        OnAttemptsExceeded = AttemptsExceededAction.Fail;
    }

    /// <summary>
    /// Number of retry attempts before we give up
    /// </summary>
    public int Attempts { get; set; }

    /// <summary>
    /// Do not retry on this exception type
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public Type[] ExceptOn
    {
        get { lock (_lockObject) return _exceptOn; }
        set { lock (_lockObject) _exceptOn = value; }
    }

    /// <summary>
    /// Only retry on this exception type
    /// </summary>
    public Type[] OnlyOn
    {
        get { lock (_lockObject) return _onlyOn; }
        set { lock (_lockObject) _onlyOn = value; }
    }

    /// <summary>
    /// What should we do with a job after it has exceeded max number of retries ? By default, the job state is updated to be "failed". The alternative is to delete the job.
    /// </summary>
    public AttemptsExceededAction OnAttemptsExceeded { get; set; }
}
