/*
 * Base class for Hangfire recurring jobs. A subclass implements ExecuteAsync, and the constructor
 * settles the schedule, queue and disabled flag from several sources. Configuration is read first,
 * either the monitored RecurringJobSettings entry keyed by class name or a configuration section
 * of that name. Outside development, a job record in the state store can then override the cron
 * expression and the disabled flag, when a store is registered and not switched off. RunAsync
 * wraps ExecuteAsync with logging and an APM span, or deletes the current Hangfire job when the
 * job is disabled.
 */
namespace Core.Shared.BackgroundJob
{
    using Core.Shared.Helpers;
    using Core.Shared.Interfaces;
    using Core.Shared.Interfaces.StateStore;
    using Core.Shared.Logger;
    using Core.Shared.Models.StateStore.StateStoreRecords;
    using Core.Shared.Settings;
    using Elastic.Apm.Api;
    using Hangfire;
    using Hangfire.Server;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Options;
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// IsDisabled, CronExpression and QueueName are fixed during construction. A configuration or
    /// state-store change takes effect only when a new instance is built.
    /// </summary>
    public abstract class BaseRecurringJob : IRecurringJob, IScopedService
    {
        private readonly IConfiguration _configuration;
        private readonly IOptionsMonitor<RecurringJobSettings> _recurringJobSettings;
        private readonly IOptions<DaprSettings> _daprSettings;
        private readonly IStateStore _stateStore;
        private readonly IServiceProvider _serviceProvider;
        private readonly ILogger _logger;
        /// <summary>
        /// Set by InitJob: the class name and the first segment of the subclass namespace, used in
        /// log text, span names and the state-store key.
        /// </summary>
        private string _childSchedulerJobName;
        private string _childSchedulerJobNamespace;

        /// <summary>
        /// Job body supplied by the subclass. RunAsync passes its own cancellation token through.
        /// </summary>
        protected abstract Task ExecuteAsync(CancellationToken cancellationToken = default);

        public bool IsDisabled { get; set; }

        public string CronExpression { get; set; }

        public string QueueName { get; set; }

        public string Name { get; set; }

        public int RetryAttempts { get; set; }

        public bool OnlyRunInMainModule { get; set; }

        public bool DeleteAfterExecution { get; set; }

        public PerformContext PerformContext { get; set; }

        private void InitJob(string cronExp, string queueName, bool onlyRunInMainModule)
        {
            _childSchedulerJobName = GetType().Name;
            // Only the first namespace segment is kept: a subclass in "Billing.Jobs" gives
            // "Billing".
            _childSchedulerJobNamespace = GetType().Namespace.Split('.')[0];
            Name = GetType().Name;
            // A blank constructor cron falls back to daily. Config or the state store may still
            // replace it below.
            CronExpression = string.IsNullOrWhiteSpace(cronExp) ? Cron.Daily() : cronExp;

            RecurringJobOption options = null;
            // The monitored settings dictionary wins. The configuration section named after the
            // class is read only when no dictionary entry was found.
            _ = _recurringJobSettings?.CurrentValue?.TryGetValue(_childSchedulerJobName, out options);
            options ??= _configuration.GetSection(_childSchedulerJobName).Get<RecurringJobOption>();

            string cexp = options?.CronExpression;
            string qname = options?.QueueName;
            // Either flag disables the state-store lookup.
            bool isStateStoreDisabled = _daprSettings.Value.StateStoreDisabled | _configuration.GetValue<bool>("HangfireSettings:StateStoreDisabled");
            if (_stateStore != null && !EnvironmentExtension.IsDevelopment() && !isStateStoreDisabled)
            {
                // Bounds the blocking read, which runs synchronously inside the constructor, to
                // five seconds.
                using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(5));
                // Key format "{namespace segment}-{class name}-jobinformation", e.g.
                // "Billing-InvoiceJob-jobinformation".
                var jobState = _stateStore
                    .GetStateAsync<JobState>(_childSchedulerJobNamespace + "-" + _childSchedulerJobName + "-jobinformation", cancellationToken: timeout.Token)
                    .GetAwaiter()
                    .GetResult();
                // A stored cron is used only when it validates, so an invalid stored value leaves
                // the configured cron in place.
                if (jobState.HasData && CronHelper.IsValidCronExpression(jobState.CronExpression))
                    cexp = jobState.CronExpression;
                // A stored record decides the disabled flag even when the config says otherwise,
                // and a null stored flag counts as enabled.
                IsDisabled = jobState.HasData
                                ? jobState.IsDisabled ?? false
                                : options?.IsDisabled ?? false;
            }
            else
            {
                IsDisabled = options?.IsDisabled ?? false;
            }

            // Resulting precedence for the cron: the valid stored value, then the config value,
            // then the constructor argument, then daily.
            if (!string.IsNullOrWhiteSpace(cexp))
                CronExpression = cexp;

            // A configured queue name replaces the constructor argument.
            if (!string.IsNullOrWhiteSpace(qname))
                queueName = qname;

            QueueName = queueName;
            OnlyRunInMainModule = onlyRunInMainModule;
        }

        /// <summary>
        /// Required services throw if unregistered, while IStateStore is optional. Every field is
        /// assigned before InitJob, which reads them.
        /// </summary>
        public BaseRecurringJob(IServiceProvider serviceProvider
                                , string cronExp = null
                                , string queueName = "default"
                                , bool onlyRunInMainModule = false
                                , bool deleteAfterExecution = false
                                , int retryAttempts = 0)
        {
            _configuration = serviceProvider.GetRequiredService<IConfiguration>();
            _recurringJobSettings = serviceProvider.GetRequiredService<IOptionsMonitor<RecurringJobSettings>>();
            _daprSettings = serviceProvider.GetRequiredService<IOptions<DaprSettings>>();
            _logger = serviceProvider.GetRequiredService<ILogger>();
            _stateStore = serviceProvider.GetService<IStateStore>();
            _serviceProvider = serviceProvider;
            DeleteAfterExecution = deleteAfterExecution;
            RetryAttempts = retryAttempts;

            InitJob(cronExp, queueName, onlyRunInMainModule);
        }

        /// <summary>
        /// Options is a class, so the default is null and is replaced by a midnight-daily schedule
        /// on the "default" queue.
        /// </summary>
        public BaseRecurringJob(IServiceProvider serviceProvider, BaseRecurringJobOptions options = default)
        {
            _configuration = serviceProvider.GetRequiredService<IConfiguration>();
            _recurringJobSettings = serviceProvider.GetRequiredService<IOptionsMonitor<RecurringJobSettings>>();
            _daprSettings = serviceProvider.GetRequiredService<IOptions<DaprSettings>>();
            _logger = serviceProvider.GetRequiredService<ILogger>();
            _stateStore = serviceProvider.GetService<IStateStore>();
            _serviceProvider = serviceProvider;
            if (options == null)
                options = new BaseRecurringJobOptions("0 0 * * *");
            DeleteAfterExecution = options.DeleteAfterSuccessExecutionState;
            RetryAttempts = options.RetryAttempts;
            InitJob(options.CronExpression, options.QueueName, options.RunOnlyInMainModule);
        }

        /// <summary>
        /// The jobName parameter is not read here. The PerformContext is kept so a disabled job can
        /// find its own Hangfire job id.
        /// </summary>
        public virtual async Task RunAsync(PerformContext context = null, string jobName = null, CancellationToken cancellationToken = default)
        {
            PerformContext = context;
            if (!IsDisabled)
            {
                // There is no APM transaction outside a traced context, and then no span is
                // created.
                var transaction = Logger.ElasticTransactionContext.Transaction; // elastic apm traces
                ISpan span = null;
                try
                {
                    if (transaction != null) // elastic apm traces
                        span = transaction.StartSpan(_childSchedulerJobName + "-ExecuteAsync", "zenritor-background-job");
                    _logger.Info(new LoggerInput
                    {
                        Message = $"RecurringJob: {_childSchedulerJobName} Started.",
                        Class = GetType().Name,
                        NotifyCategory = "RecurringJob"
                    });
                    await ExecuteAsync(cancellationToken);
                    _logger.Info(new LoggerInput { Message = $"RecurringJob: {_childSchedulerJobName} Finished.", Class = GetType().Name, NotifyCategory = "RecurringJob" });
                    span?.End();
                }
                catch (Exception ex)
                {
                    // Failure is logged at Info level with Notify set and captured on the
                    // transaction. The rethrow keeps the stack trace, so Hangfire still records
                    // the run as failed.
                    _logger.Info(new LoggerInput
                    {
                        Message = $"RecurringJob: {_childSchedulerJobName} Error Occured.",
                        Class = GetType().Name,
                        NotifyCategory = "RecurringJob",
                        Notify = true
                    });
                    if (transaction != null) // elastic apm traces
                        transaction.CaptureException(ex);
                    throw;
                }
                finally
                {
                    span?.End();
                }
            }
            else
            {
                // The warning names the "{class name}:IsDisabled" configuration key used to turn
                // the job back on.
                _logger.Warn(new LoggerInput
                {
                    Message = $"{_childSchedulerJobName} işi kapalı. Herhangi bir işlem yapılmadı. PS: uygulama konfigurasyonlarında {_childSchedulerJobName}:IsDisabled değeri false yapılarak iş aktive edilebilir.",
                    Notify = true,
                    NotifyCategory = "RecurringJob-State",
                    Class = _childSchedulerJobName,
                    Method = nameof(RunAsync)
                });
                // A new BackgroundJobClient uses the current global job storage to delete this
                // run's Hangfire job. Without a PerformContext nothing is deleted.
                if (PerformContext != null && PerformContext.BackgroundJob != null)
                    new BackgroundJobClient().Delete(PerformContext.BackgroundJob.Id);
            }
        }
    }

    /// <summary>
    /// Constructor arguments overwrite the property initializers. DeleteAfterSuccessExecutionState
    /// and RetryAttempts stay false and 0 unless set afterwards.
    /// </summary>
    public class BaseRecurringJobOptions
    {
        public string CronExpression { get; set; } = Cron.Daily();
        public string QueueName { get; set; } = "default";
        public BaseRecurringJobOptions(string cron = "0 0 * * *", string queue = "default", bool runOnlyInMainModule = false) {
            CronExpression = cron;
            QueueName = queue;
            RunOnlyInMainModule = runOnlyInMainModule;
        }
        public bool RunOnlyInMainModule { get; set; }
        public bool DeleteAfterSuccessExecutionState { get; set; }
        public int RetryAttempts { get; set; }
    }
}
