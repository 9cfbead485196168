namespace Core.Shared.Interfaces;

/// <summary>
/// Marks a class that a service registers with a scoped lifetime.
/// </summary>
public interface IScopedService
{
}
