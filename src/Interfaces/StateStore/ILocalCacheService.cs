namespace Core.Shared.Interfaces.StateStore;

/// <summary>
/// In-process cache that can also list or clear every entry.
/// </summary>
public interface ILocalCacheService : ICacheService
{
    /// <summary>
    /// It clears the state store
    /// </summary>
    void Clear();
    
    /// <summary>
    /// Asynchronously clears the state store
    /// </summary>
    Task ClearAsync(CancellationToken token = default);
    
    /// <summary>
    /// It gets all the data saved in the state store
    /// </summary>
    ///<returns><see cref="Dictionary"/></returns>
    Dictionary<string, T> GetAll<T>();
    
    /// <summary>
    /// Asynchronously It gets all the data saved in the state store
    /// </summary>
    ///<returns><see cref="Dictionary"/></returns>
    Task<Dictionary<string, T>> GetAllAsync<T>(CancellationToken token = default);
}
