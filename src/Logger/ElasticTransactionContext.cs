using Elastic.Apm;
using Elastic.Apm.Api;

namespace Core.Shared.Logger;

/// <summary>
/// The current Elastic APM transaction; null while the agent is not configured, without starting it.
/// </summary>
public static class ElasticTransactionContext
{
    public static ITransaction? Transaction => Agent.IsConfigured ? Agent.Tracer.CurrentTransaction : null;
}
