/*
 * Describes which module a service runs as and whether it uses Redis, and is exposed as a
 * configuration entity through IConfigurationEntity.
 */
using Core.Shared.Interfaces;

namespace Core.Shared.Models.ServiceDiscovery;

public record ModuleInformation : IConfigurationEntity
{
    public List<Module> SubModules { get; set; } = new List<Module>();
    /// <summary>
    /// True exactly when SubModule is set; SubModules and Module do not affect it.
    /// </summary>
    public bool IsSubModule  {
        get
        {
            if (SubModule == null) return false;
            else return true;
        } 
    }

    public Module? SubModule { get; set; } = null;
    public Module? Module { get; set; } = null;
    public bool UseRedis { get; set; } = false;
}
