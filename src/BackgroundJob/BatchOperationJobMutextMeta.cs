/*
 * Carries a job name whose string form is its MD5 hash, computed by SafeParser.ComputeMD5.
 */
namespace Core.Shared.BackgroundJob;

public class BatchOperationJobMutextMeta(string jobName)
{
    public string JobName { get; set; } = jobName;

    public override string ToString()
    {
        return SafeParser.ComputeMD5(JobName);
    }
}
