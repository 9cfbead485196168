namespace Core.Shared.Interfaces.StateStore;

/// <summary>
/// Cache over the state store. Refresh touches an entry so its sliding expiration restarts without
/// reading it.
/// </summary>
public interface ICacheService
{
    /// <summary>
    /// Checks the state store
    /// </summary>
    T Get<T>(string key);
    
    /// <summary>
    /// Asynchronously checks the state store
    /// </summary>
    Task<T> GetAsync<T>(string key, CancellationToken token = default);
    
    /// <summary>
    /// Refreshes/Hit the state store
    /// </summary>
    void Refresh(string key);
    
    /// <summary>
    /// Asyncly refreshes/Hit the state store
    /// </summary>
    Task RefreshAsync(string key, CancellationToken token = default);

    /// <summary>
    /// Removes the state store
    /// </summary>
    void Remove(string key);
    
    /// <summary>
    /// Asynchrounously removes the state store
    /// </summary>
    Task RemoveAsync(string key, CancellationToken token = default); 
    
    /// <summary>
    /// Updates the state store
    /// </summary>
    void Set<T>(string key, T value, TimeSpan? slidingExpiration = null, TimeSpan? absoluteExpiration = null);
    
    /// <summary>
    /// Asynchronously updates the state store
    /// </summary>
    Task SetAsync<T>(string key, T value, TimeSpan? slidingExpiration = null, TimeSpan? absoluteExpiration = null, CancellationToken cancellationToken = default);
}
