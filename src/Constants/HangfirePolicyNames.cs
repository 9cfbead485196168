/*
 * Authorization policy names for Hangfire job access and management; each value equals its
 * constant name.
 */
namespace Core.Shared.Constants;

public class HangfirePolicyNames
{
    public const string HangfireJobsAccess = "HangfireJobsAccess";
    public const string HangfireJobsManagement = "HangfireJobsManagement";
}
