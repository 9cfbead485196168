namespace Core.Shared.Models;

/// <summary>
/// A page of results of type T.
/// </summary>
public interface IPaginationResponse<T>
{
}
