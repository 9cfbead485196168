namespace Core.Shared.Interfaces;

/// <summary>
/// Marks a class that a service registers with a transient lifetime.
/// </summary>
public interface ITransientService
{
}
