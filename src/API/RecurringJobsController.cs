/*
 * Endpoints behind basic authorization for Hangfire recurring jobs. They list job ids, remove a
 * job, and read or write a per-job state record stored under the job id plus -jobinformation.
 * Route ids are decoded with JobIdHelper.Decode first. An update checks the cron expression and
 * the job id, then either patches the stored record or creates a new one.
 */
using Core.Shared.API;
using Core.Shared.Authorization;
using Core.Shared.Helpers;
using Core.Shared.Interfaces.StateStore;
using Core.Shared.Models.StateStore.StateStoreRecords;
using Core.Shared.Settings;

using Hangfire;
using Hangfire.Storage;

using Microsoft.AspNetCore.Mvc;

namespace Core.Shared.API;

[DisableDefaultHeaderValidation]
public class RecurringJobsController : BaseApiController
{
    [HttpGet]
    [BasicAuthorization<BaseApiAuthSettings>]
    public List<string> GetRecurringJobs()
    {
        // Storage errors are swallowed and the ids gathered so far are returned, so an empty list
        // can mean either no jobs or a failure.
        var recurringJobs = new List<string>();
        try
        {
            using var connection = JobStorage.Current.GetConnection();
            var recurringJobsList = connection.GetRecurringJobs();

            foreach (var recurringJob in recurringJobsList)
            {
                recurringJobs.Add(recurringJob.Id);
            }
        }
        catch (Exception)
        {

            return recurringJobs;
        }

        return recurringJobs;
    }

    [HttpDelete("{id}")]
    [BasicAuthorization<BaseApiAuthSettings>]
    public bool DeleteRecurringJob(string id)
    {
        id = JobIdHelper.Decode(id);

        try
        {
            // Removing an unknown id also succeeds, so true means no such job remains, and false
            // only reports an exception.
            RecurringJob.RemoveIfExists(id);
            return true;
        }
        catch (Exception)
        {
            return false;
        }


    }

    [HttpPut("{id}")]
    [BasicAuthorization<BaseApiAuthSettings>]
    public async Task<IActionResult> UpdateRecurringJobStateAsync([FromServices] IStateStore stateStore, JobStateRequest request, string id)
    {
        // The decoded route id overrides any Id sent in the body.
        request.Id = JobIdHelper.Decode(id);

        if (!string.IsNullOrWhiteSpace(request.Id))
        {
            // Geçerli bir cron expression mı kontrolü
            if (!string.IsNullOrEmpty(request.CronExpression) &&
                !CronHelper.IsValidCronExpression(request.CronExpression))
            {
                return new BadRequestObjectResult("Invalid cron expression.");
            }

            var recurringJobs = GetRecurringJobs();

            if (recurringJobs == null)
            {
                return new BadRequestObjectResult("No recurring registered jobs were found.");
            }

            // The id must match a registered job exactly, including case. A failed listing returns
            // an empty list, so it also ends here.
            if (recurringJobs != null && !recurringJobs.Exists(x => x == request.Id))
            {
                return new BadRequestObjectResult("The provided Job Id is invalid.");
            }

            var jobState = await stateStore.GetStateAsync<JobState>(request.Id + "-jobinformation");

            // An existing record is patched field by field: an empty cron expression or a null
            // IsDisabled keeps the stored value.
            if (jobState.HasData)
            {
                if (!string.IsNullOrEmpty(request.CronExpression))
                {
                    jobState.CronExpression = request.CronExpression;
                }

                if (request.IsDisabled != null)
                    jobState.IsDisabled = request.IsDisabled;

                await stateStore.SaveAsync(jobState.Key ?? "", jobState, false, overwrite: true);
            }
            else
            {
                // A new record takes the id and IsDisabled as given, which may be null, and gets a
                // cron expression only when one is supplied.
                var newJobState = new JobState(request.Id, request.IsDisabled);

                if (!string.IsNullOrWhiteSpace(request.CronExpression))
                {
                    newJobState.CronExpression = request.CronExpression;
                }

                await stateStore.SaveStateAsync<JobState>(newJobState.Key ?? "", newJobState, false, overwrite: true);
            }



            // The response echoes the request with its decoded Id, not the saved record.
            return new OkObjectResult(request);
        }

        return new BadRequestObjectResult("Failed to update the job state.");
    }

    [HttpGet("{id}")]
    [BasicAuthorization<BaseApiAuthSettings>]
    public async Task<JobState?> GetRecurringJobStatusAsync([FromServices] IStateStore stateStore, string id)
    {
        id = JobIdHelper.Decode(id);

        var jobState = await stateStore.GetStateAsync<JobState>(id + "-jobinformation");

        // Returns null when no record exists, which ASP.NET Core sends as 204 No Content.
        return jobState.HasData ? jobState : null;
    }
}
