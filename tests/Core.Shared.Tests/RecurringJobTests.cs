/*
 * Exercises the recurring-job base class and its admin API. ReportJob and FailingJob are minimal
 * subclasses. The first test builds jobs against in-memory configuration and a fake state store to
 * check where cron, queue and disabled flags come from. The Hangfire tests register and trigger a
 * job through in-memory storage and poll for its final state, and the API tests host the jobs
 * controller on a test server behind Basic authentication. Hangfire storage is set once in the
 * static constructor and shared by every test, and ReportJob.Runs is static, so tests compare it
 * with a snapshot.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Core.Shared.API;
using Core.Shared.Authorization;
using Core.Shared.BackgroundJob;
using Core.Shared.Interfaces.StateStore;
using Core.Shared.Logger;
using Core.Shared.Models.StateStore.StateStoreRecords;
using Core.Shared.Settings;
using Hangfire;
using Hangfire.InMemory;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Core.Shared.Tests;

/// <summary>
/// The constructor defaults are daily at 01:00 on queue "reports"; the first test shows
/// configuration and stored state overriding them.
/// </summary>
public class ReportJob(IServiceProvider serviceProvider) : BaseRecurringJob(serviceProvider, "0 1 * * *", "reports")
{
    /// <summary>
    /// Shared by all runs in the process; it is incremented with Interlocked because the Hangfire
    /// worker thread writes it while the test thread reads it.
    /// </summary>
    public static int Runs;

    protected override Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        Interlocked.Increment(ref Runs);
        return Task.CompletedTask;
    }
}

/// <summary>
/// With retries off, the first exception moves the background job straight to Failed instead of
/// rescheduling it, which PerformAsync would report only as Timeout.
/// </summary>
[AutomaticRetry(Attempts = 0)]
public class FailingJob(IServiceProvider serviceProvider) : BaseRecurringJob(serviceProvider, "0 1 * * *", "reports")
{
    protected override Task ExecuteAsync(CancellationToken cancellationToken = default) =>
        throw new InvalidOperationException("boom");
}

public class RecurringJobTests
{
    /// <summary>
    /// Sets the global JobStorage.Current, which RecurringJobManager, BackgroundJobServer and the
    /// static RecurringJob calls below all use.
    /// </summary>
    static RecurringJobTests()
    {
        JobStorage.Current = new InMemoryStorage();
    }

    /// <summary>
    /// Lets Hangfire build jobs from the test's own provider, so they see that test's
    /// configuration, logger and state store.
    /// </summary>
    private class ProviderActivator(IServiceProvider provider) : JobActivator
    {
        public override object ActivateJob(Type jobType) => ActivatorUtilities.CreateInstance(provider, jobType);
    }

    /// <summary>
    /// Binds the RecurringJobSettings and DaprSettings sections from the given pairs; IStateStore
    /// is registered only when one is passed.
    /// </summary>
    private static ServiceProvider BuildProvider(FakeLogger logger, Dictionary<string, string?>? configuration = null, IStateStore? stateStore = null)
    {
        var config = new ConfigurationBuilder().AddInMemoryCollection(configuration ?? new()).Build();
        var services = new ServiceCollection();
        services.AddSingleton<IConfiguration>(config);
        services.Configure<RecurringJobSettings>(config.GetSection(nameof(RecurringJobSettings)));
        services.Configure<DaprSettings>(config.GetSection(nameof(DaprSettings)));
        services.AddSingleton<ILogger>(logger);
        if (stateStore != null)
        {
            services.AddSingleton(stateStore);
        }
        return services.BuildServiceProvider();
    }

    /// <summary>
    /// Registers TJob under its own Name, queue and cron, starts a one-worker server on that queue
    /// only, and triggers an immediate run. It then polls storage every 50 ms, up to 200 times
    /// (about 10 seconds), until the job reaches Succeeded, Failed or Deleted.
    /// </summary>
    private static async Task<string> PerformAsync<TJob>(IServiceProvider provider) where TJob : BaseRecurringJob
    {
        var job = ActivatorUtilities.CreateInstance<TJob>(provider);
        var manager = new RecurringJobManager();
        manager.AddOrUpdate<TJob>(job.Name, job.QueueName, j => j.RunAsync(null, null, CancellationToken.None), job.CronExpression);
        // The worker must listen on job.QueueName or the triggered job would wait unprocessed
        // until the loop times out; disposing at method end stops the server once a state is
        // known.
        using var server = new BackgroundJobServer(new BackgroundJobServerOptions { Queues = [job.QueueName], WorkerCount = 1, Activator = new ProviderActivator(provider) });
        var jobId = manager.TriggerJob(job.Name);
        using var connection = JobStorage.Current.GetConnection();
        for (var i = 0; i < 200; i++)
        {
            var state = connection.GetStateData(jobId)?.Name;
            if (state is "Succeeded" or "Failed" or "Deleted")
            {
                return state;
            }
            await Task.Delay(50);
        }
        // Reached only when no final state appears in time, so the caller's assertion fails on
        // this value.
        return "Timeout";
    }

    [Fact]
    public void Job_settings_come_from_settings_then_section_then_constructor_and_stored_state_wins_outside_development()
    {
        var logger = new FakeLogger();
        var job = new ReportJob(BuildProvider(logger, new()
        {
            ["RecurringJobSettings:ReportJob:CronExpression"] = "*/5 * * * *",
            ["RecurringJobSettings:ReportJob:QueueName"] = "critical",
            ["ReportJob:CronExpression"] = "0 3 * * *"
        }));
        Assert.Equal(("*/5 * * * *", "critical", "ReportJob"), (job.CronExpression, job.QueueName, job.Name));

        job = new ReportJob(BuildProvider(logger, new() { ["ReportJob:CronExpression"] = "0 3 * * *", ["ReportJob:IsDisabled"] = "true" }));
        Assert.Equal(("0 3 * * *", "reports", true), (job.CronExpression, job.QueueName, job.IsDisabled));

        job = new ReportJob(BuildProvider(logger));
        Assert.Equal(("0 1 * * *", "reports", false), (job.CronExpression, job.QueueName, job.IsDisabled));

        // The stored record is keyed "Core-ReportJob-jobinformation"; in Production it overrides
        // configuration, giving cron "0 4 * * *" and disabled.
        var stateStore = FakeStateStore.Create(out var store);
        store.Items["Core-ReportJob-jobinformation"] = new JobState("Core-ReportJob", true, "0 4 * * *");
        // The environment variable is process-wide, so the previous value is restored in finally.
        var environment = Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT");
        try
        {
            Environment.SetEnvironmentVariable("ASPNETCORE_ENVIRONMENT", "Production");
            job = new ReportJob(BuildProvider(logger, null, stateStore));
            Assert.Equal(("0 4 * * *", true), (job.CronExpression, job.IsDisabled));

            // Either flag makes the job ignore the stored record and keep the constructor values.
            foreach (var disabling in new[] { "DaprSettings:StateStoreDisabled", "HangfireSettings:StateStoreDisabled" })
            {
                job = new ReportJob(BuildProvider(logger, new() { [disabling] = "true" }, stateStore));
                Assert.Equal(("0 1 * * *", false), (job.CronExpression, job.IsDisabled));
            }

            // An unparseable stored cron falls back to the constructor cron, but the stored
            // disabled flag still applies.
            store.Items["Core-ReportJob-jobinformation"] = new JobState("Core-ReportJob", true, "not a cron");
            job = new ReportJob(BuildProvider(logger, null, stateStore));
            Assert.Equal(("0 1 * * *", true), (job.CronExpression, job.IsDisabled));

            // In Development the stored record is ignored completely.
            Environment.SetEnvironmentVariable("ASPNETCORE_ENVIRONMENT", "Development");
            job = new ReportJob(BuildProvider(logger, null, stateStore));
            Assert.Equal(("0 1 * * *", false), (job.CronExpression, job.IsDisabled));
        }
        finally
        {
            Environment.SetEnvironmentVariable("ASPNETCORE_ENVIRONMENT", environment);
        }
    }

    [Fact]
    public async Task Hangfire_runs_the_job_and_logs_start_and_end()
    {
        var logger = new FakeLogger();
        // Snapshot, because Runs is static and other tests may already have run ReportJob.
        var runs = ReportJob.Runs;

        Assert.Equal("Succeeded", await PerformAsync<ReportJob>(BuildProvider(logger)));

        Assert.Equal(runs + 1, ReportJob.Runs);
        // Exactly two entries are expected, so a successful run logs nothing else.
        Assert.Equal(["RecurringJob: ReportJob Started.", "RecurringJob: ReportJob Finished."], logger.Entries.Select(e => e.Input.Message));
    }

    [Fact]
    public async Task Hangfire_sees_a_failing_job_fail_after_the_error_is_logged()
    {
        var logger = new FakeLogger();

        Assert.Equal("Failed", await PerformAsync<FailingJob>(BuildProvider(logger)));

        // The error is the last entry and is marked to notify.
        var error = logger.Entries.Last().Input;
        Assert.Equal(("RecurringJob: FailingJob Error Occured.", true), (error.Message, error.Notify));
    }

    [Fact]
    public async Task A_disabled_job_does_not_run_warns_and_deletes_its_background_job()
    {
        var logger = new FakeLogger();
        var runs = ReportJob.Runs;

        // A disabled job ends Deleted, leaves the counter unchanged and logs a single Warn entry
        // with category "RecurringJob-State".
        Assert.Equal("Deleted", await PerformAsync<ReportJob>(BuildProvider(logger, new() { ["RecurringJobSettings:ReportJob:IsDisabled"] = "true" })));

        Assert.Equal(runs, ReportJob.Runs);
        var (level, warning) = Assert.Single(logger.Entries);
        Assert.Equal(("Warn", "RecurringJob-State"), (level, warning.NotifyCategory));
    }

    /// <summary>
    /// Hosts controllers from the assembly holding RecurringJobsController on an in-process test
    /// server, using a Basic scheme named after BaseApiAuthSettings. The client sends matching
    /// credentials by default, and the fake store is returned so tests can inspect what the API
    /// writes.
    /// </summary>
    private static async Task<(WebApplication App, HttpClient Client, FakeStateStore Store)> StartApiAsync()
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseTestServer();
        builder.Services.AddSingleton(FakeStateStore.Create(out var store));
        builder.Services.AddControllers().AddApplicationPart(typeof(RecurringJobsController).Assembly);
        builder.Services.Configure<BaseApiAuthSettings>(s => s.BasicAuthenticationSettings = new() { UserName = "admin", Password = "s3cret" });
        builder.Services.AddAuthentication()
            .AddScheme<AuthenticationSchemeOptions, BasicAuthenticationHandler<BaseApiAuthSettings>>(nameof(BaseApiAuthSettings), null);
        var app = builder.Build();
        app.UseAuthentication();
        app.UseAuthorization();
        app.MapControllers();
        // The app must be started before GetTestClient hands out a client.
        await app.StartAsync();
        var client = app.GetTestClient();
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String("admin:s3cret"u8.ToArray()));
        return (app, client, store);
    }

    [Fact]
    public async Task Admin_api_lists_updates_reads_and_deletes_recurring_jobs()
    {
        var (app, client, store) = await StartApiAsync();
        await using var _ = app;
        // The id contains '?' and '='; registering it through static RecurringJob puts it in the
        // shared in-memory storage.
        RecurringJob.AddOrUpdate("report?day=1", () => Console.WriteLine("report"), Cron.Daily());
        // Escaped twice: "report?day=1" becomes "report%3Fday%3D1", then "report%253Fday%253D1".
        var encodedTwice = Uri.EscapeDataString(Uri.EscapeDataString("report?day=1"));

        Assert.Contains("report?day=1", await client.GetFromJsonAsync<List<string>>("api/RecurringJobs"));

        var put = await client.PutAsJsonAsync($"api/RecurringJobs/{encodedTwice}", new { CronExpression = "0 5 * * *", IsDisabled = true });
        Assert.Equal(HttpStatusCode.OK, put.StatusCode);
        // The update is stored as a JobState under "<id>-jobinformation".
        var stored = Assert.IsType<JobState>(store.Items["report?day=1-jobinformation"]);
        Assert.Equal(("0 5 * * *", true), (stored.CronExpression, stored.IsDisabled));

        // IsDisabled is omitted here and stays true; the same stored instance shows the new cron.
        put = await client.PutAsJsonAsync($"api/RecurringJobs/{encodedTwice}", new { CronExpression = "0 6 * * *" });
        Assert.Equal(HttpStatusCode.OK, put.StatusCode);
        Assert.Equal(("0 6 * * *", true), (stored.CronExpression, stored.IsDisabled));

        // An invalid cron and an unknown id both give 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PutAsJsonAsync($"api/RecurringJobs/{encodedTwice}", new { CronExpression = "every day" })).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PutAsJsonAsync("api/RecurringJobs/unknown", new { CronExpression = "0 6 * * *" })).StatusCode);

        var state = await client.GetFromJsonAsync<JobState>($"api/RecurringJobs/{encodedTwice}");
        Assert.Equal(("report?day=1", "0 6 * * *", true), (state!.Id, state.CronExpression, state.IsDisabled));
        var missing = await client.GetAsync("api/RecurringJobs/unknown");
        // An unknown id gives an empty body.
        Assert.Equal("", await missing.Content.ReadAsStringAsync());

        // Delete answers true and removes the id from the list.
        Assert.True(await (await client.DeleteAsync($"api/RecurringJobs/{encodedTwice}")).Content.ReadFromJsonAsync<bool>());
        Assert.DoesNotContain("report?day=1", await client.GetFromJsonAsync<List<string>>("api/RecurringJobs"));
    }

    [Fact]
    public async Task Admin_api_refuses_missing_or_wrong_credentials()
    {
        var (app, client, _) = await StartApiAsync();
        await using var __ = app;

        // Both a missing header and a wrong password must give 401.
        client.DefaultRequestHeaders.Authorization = null;
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("api/RecurringJobs")).StatusCode);
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String("admin:wrong"u8.ToArray()));
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("api/RecurringJobs")).StatusCode);
    }
}
