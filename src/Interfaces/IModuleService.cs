/*
 * Reads module information, optionally only from cache, and writes updated module information
 * back.
 */
using Core.Shared.Models.ServiceDiscovery;

namespace Core.Shared.Interfaces;

public interface IModuleService : IScopedService
{
    Task<ModuleInformation> GetModuleInformationAsync(bool onlyFromCache);
    Task UpdateModuleInformationAsync(ModuleInformation moduleInformation);
}
