/*
 * Stores the current job and batch ids, and SetContext fills both together.
 */
namespace Core.Shared.Interfaces;

public interface IHangfireJobContextAccessor
{
    string JobId { get; }
    string BatchId { get; }

    void SetContext(string jobId,string batchId);
}
