namespace Core.Shared.Settings;

/// <summary>
/// Dapr settings, bound by the service from configuration.
/// </summary>
public class DaprSettings
{
    public bool StateStoreDisabled { get; set; }
}
