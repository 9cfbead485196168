/*
 * Feature flag names whose values equal their identifiers through nameof.
 */
namespace Core.Shared;

public static class FeatureFlags
{
    public const string ActorRoutingDisabled = nameof(ActorRoutingDisabled);
    public const string DaprStateStoreDisabled = nameof(DaprStateStoreDisabled);
}
