namespace Core.Shared;

/// <summary>
/// Marks an entity whose state is shared between the steps of one pipeline.
/// </summary>
public interface ISharedContextEntity
{
}
