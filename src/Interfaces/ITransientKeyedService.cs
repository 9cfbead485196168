namespace Core.Shared.Interfaces;

/// <summary>
/// Marks a class that a service registers as a keyed transient service.
/// </summary>
public interface ITransientKeyedService
{
}
