namespace Core.Shared.Interfaces;

/// <summary>
/// Marks a record that a service binds from its configuration.
/// </summary>
public interface IConfigurationEntity
{
}
