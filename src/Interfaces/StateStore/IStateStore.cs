using Core.Shared.Configuration;
using Core.Shared.Models.StateStore;

namespace Core.Shared.Interfaces.StateStore;

/// <summary>
/// State-store access with an optional memory cache. Each "From" variant targets a named component;
/// the others use the default store.
/// </summary>
public interface IStateStore
{
    /// <summary>
    /// Delete data from the state store
    /// </summary>
    Task DeleteAsync(string key, bool disableMemoryCache = false);
    
    /// <summary>
    /// Delete data from the specific state store
    /// </summary>
    Task DeleteFromAsync(string stateStoreName, string key, bool disableMemoryCache = false);

    /// <summary>
    /// Get data from the state store
    /// </summary>
    Task<TResult> GetAsync<TResult>(string key, bool retryEnabled = true, bool disableMemoryCache = false,
        bool throwException = true, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// Get data from a specific state store
    /// </summary>
    Task<TResult> GetFromAsync<TResult>(string stateStoreName, string key, bool retryEnabled = true,
        bool disableMemoryCache = false, bool throwException = true, CancellationToken cancellationToken = default);

    /// <summary>
    /// Get state with metadata from the state store
    /// </summary>
    Task<State<TResult>> GetAsStateAsync<TResult>(string key, bool retryEnabled = true, bool disableMemoryCache = false,
        bool throwException = true, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// Get state with metadata from a specific state store
    /// </summary>
    Task<State<TResult>> GetAsStateFromAsync<TResult>(string stateStoreName, string key, bool retryEnabled = true,
        bool disableMemoryCache = false, bool throwException = true, CancellationToken cancellationToken = default);

    /// <summary>
    /// Get existing value, or, if there is no existing value, generate and cache the result of  <paramref name="factory"/>
    /// </summary>
    Task<TResult> GetOrCreateAsync<TResult>(string key, Func<Task<TResult>> factory);
    
    /// <summary>
    /// Get existing value from a specific state store, or, if there is no existing value, generate and cache the result of  <paramref name="factory"/>
    /// </summary>
    Task<TResult> GetOrCreateFromAsync<TResult>(string stateStoreName, string key, Func<Task<TResult>> factory);

    /// <summary>
    /// Get existing state, or, if there is no existing value, generate and cache the result of  <paramref name="factory"/>
    /// </summary>
    Task<TResult> GetOrCreateStateAsync<TResult>(string key, Func<Task<TResult>> factory) where TResult : IState;
    
    /// <summary>
    /// Get existing state from a specific state store, or, if there is no existing value, generate and cache the result of  <paramref name="factory"/>
    /// </summary>
    Task<TResult> GetOrCreateStateFromAsync<TResult>(string stateStoreName, string key, Func<Task<TResult>> factory) where TResult : IState;

    /// <summary>
    /// Get existing value, or, if there is no existing value, generate and cache the result of  <paramref name="factory"/>
    /// </summary>
    Task<TResult> GetOrCreateAsync<TResult>(string key, Func<Task<TResult>> factory, StateStoreOptions options);
    
    /// <summary>
    /// Get existing value from a specific state store, or, if there is no existing value, generate and cache the result of  <paramref name="factory"/>
    /// </summary>
    Task<TResult> GetOrCreateFromAsync<TResult>(string stateStoreName, string key, Func<Task<TResult>> factory,
        StateStoreOptions options);

    /// <summary>
    /// Get existing state, or, if there is no existing value, generate and cache the result of  <paramref name="factory"/>
    /// </summary>
    Task<TResult> GetOrCreateStateAsync<TResult>(string key, Func<Task<TResult>> factory,
        StateStoreOptions options) where TResult : IState;
    
    /// <summary>
    /// Get existing state from a specific state store, or, if there is no existing value, generate and cache the result of  <paramref name="factory"/>
    /// </summary>
    Task<TResult> GetOrCreateStateFromAsync<TResult>(string stateStoreName, string key, Func<Task<TResult>> factory,
        StateStoreOptions options) where TResult : IState;

    /// <summary>
    /// Get existing value, or, if there is no existing value, generate and cache the result of  <paramref name="factory"/> for the specific time
    /// </summary>
    Task<TResult> GetOrCreateAsync<TResult>(string key, Func<Task<TResult>> factory, int refreshIntervalMinutes = 30,
        int ttlInSeconds = 3600, bool retryEnabled = true, bool disableMemoryCache = false);

    /// <summary>
    /// Get existing value from a specific state store, or, if there is no existing value, generate and cache the result of  <paramref name="factory"/> for the specific time
    /// </summary>
    Task<TResult> GetOrCreateFromAsync<TResult>(string stateStoreName, string key, Func<Task<TResult>> factory,
        int refreshIntervalMinutes = 30, int ttlInSeconds = 3600, bool retryEnabled = true, bool disableMemoryCache = false);

    /// <summary>
    /// Get existing state, or, if there is no existing value, generate and cache the result of  <paramref name="factory"/>
    /// </summary>
    Task<TResult> GetOrCreateStateAsync<TResult>(string key, Func<Task<TResult>> factory,
        int refreshIntervalMinutes = 30, int ttlInSeconds = 3600, bool retryEnabled = true, bool disableMemoryCache = false)
        where TResult : IState;
    
    /// <summary>
    /// Get existing state from a specific state store, or, if there is no existing value, generate and cache the result of  <paramref name="factory"/>
    /// </summary>
    Task<TResult> GetOrCreateStateFromAsync<TResult>(string stateStoreName, string key, Func<Task<TResult>> factory,
        int refreshIntervalMinutes = 30, int ttlInSeconds = 3600, bool retryEnabled = true, bool disableMemoryCache = false)
        where TResult : IState;

    /// <summary>
    /// Get State from the state store
    /// </summary>
    Task<TResult> GetStateAsync<TResult>(string key, bool retryEnabled = true, bool disableMemoryCache = false,
        CancellationToken cancellationToken = default) where TResult : IState;
    
    /// <summary>
    /// Get state from a specific state store
    /// </summary>
    Task<TResult> GetStateFromAsync<TResult>(string stateStoreName, string key, bool retryEnabled = true,
        bool disableMemoryCache = false, CancellationToken cancellationToken = default) where TResult : IState;

    /// <summary>
    /// Get existing state, or, if there is no existing value, generate and cache the result of  <paramref name="factory"/>
    /// </summary>
    Task<TResult> GetOrCreateStateByMaxAgeAsync<TResult>(string key, int maxAgeAsSeconds, Func<Task<TResult>> factory,
        bool retryEnabled = true, bool disableMemoryCache = false, StateStoreOptions options = null) where TResult : IState;
    
    /// <summary>
    /// Get existing state, or, if there is no existing value, generate and cache the result of  <paramref name="factory"/> from the specific state store
    /// </summary>
    Task<TResult> GetOrCreateStateByMaxAgeFromAsync<TResult>(string stateStoreName, string key, int maxAgeAsSeconds, Func<Task<TResult>> factory,
        bool retryEnabled = true, bool disableMemoryCache = false, CancellationToken cancellationToken = default,
        StateStoreOptions options = null) where TResult : IState;

    /// <summary>
    /// Get State by max life time
    /// </summary>
    Task<TResult> GetStateByMaxAgeAsync<TResult>(string key, int maxAgeAsSeconds, bool retryEnabled = true,
        bool disableMemoryCache = false, CancellationToken cancellationToken = default) where TResult : IState;
    
    /// <summary>
    /// Get State by max life time from a specific state store
    /// </summary>
    Task<TResult> GetStateByMaxAgeFromAsync<TResult>(string stateStoreName, string key, int maxAgeAsSeconds, bool retryEnabled = true,
        bool disableMemoryCache = false, CancellationToken cancellationToken = default) where TResult : IState;

    /// <summary>
    /// Save data to the state store
    /// </summary>
    Task SaveAsync(string key, object state, bool disableMemoryCache = false, int? ttlInSeconds = null, bool retryEnabled = true, bool overwrite = false);
    
    /// <summary>
    /// Save data to a specific state store
    /// </summary>
    Task SaveToAsync(string stateStoreName, string key, object state, bool disableMemoryCache = false, int? ttlInSeconds = null, bool retryEnabled = true);

    /// <summary>
    /// Save state to the state store 
    /// </summary>
    Task SaveStateAsync<T>(T state, bool retryEnabled = true, bool disableMemoryCache = false,
        int? ttlInSeconds = null) where T : IState;
    
    /// <summary>
    /// Save state to a specific state store 
    /// </summary>
    Task SaveStateToAsync<T>(string stateStoreName, T state, bool retryEnabled = true, bool disableMemoryCache = false, 
        int? ttlInSeconds = null) where T : IState;

    /// <summary>
    /// Save data to the state store
    /// </summary>
    Task SaveStateAsync<T>(string key, T data, bool disableMemoryCache = false, int? ttlInSeconds = null, bool retryEnabled = true, bool overwrite = false);
    
    /// <summary>
    /// Save data to a specific state store
    /// </summary>
    Task SaveStateToAsync<T>(string stateStoreName, string key, T data, bool disableMemoryCache = false, int? ttlInSeconds = null, bool retryEnabled = true);
}
