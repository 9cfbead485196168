/*
 * Reloads all configuration, optionally including submodules, reports success as a bool, and lists
 * the queue names.
 */
using Core.Shared.Models.Common;

namespace Core.Shared.Interfaces;

public interface IZenritorConfigurationService : ITransientService
{
    Task<bool> ReloadAllConfigurationsAsync(bool refreshSubModules = true);
    List<string> GetQueues();
}
