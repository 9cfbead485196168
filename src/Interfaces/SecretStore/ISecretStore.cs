namespace Core.Shared.Interfaces.SecretStore;

/// <summary>
/// Secrets are name-value maps. When throwException is false, a failed read does not throw.
/// </summary>
public interface ISecretStore
{
    /// <summary>
    /// Get secrets from the store
    /// </summary>
    Task<Dictionary<string, string>> GetAsync(string key, bool throwException = true);

    /// <summary>
    /// Get secrets from the store and deserialize to object
    /// </summary>
    Task<T> GetAsync<T>(string key, bool throwException = true) where T : class, new();
    
    /// <summary>
    /// Get secrets from the store and deserialize to object
    /// </summary>
    Task<T> GetAsync<T>(string secretStoreComponentName, string key, bool throwException = true) where T : class, new();

    /// <summary>
    /// Get secrets from the store
    /// </summary>
    Task<Dictionary<string, string>> GetAsync(string secretStoreComponentName, string key, bool throwException = true);

    /// <summary>
    /// Set secrets
    /// </summary>
    Task<Dictionary<string, string>> SaveAsync(string key, Dictionary<string, string> data);
    
    /// <summary>
    /// Set secrets
    /// </summary>
    Task<Dictionary<string, string>> SaveAsync(string secretStoreComponentName, string key,
        Dictionary<string, string> data);

    /// <summary>
    /// Delete specific key in the secret store
    /// </summary>
    Task<Dictionary<string, string>> DeleteAsync(string key, List<string> keys);

    /// <summary>
    /// Delete specific key in the secret store
    /// </summary>
    Task<Dictionary<string, string>> DeleteAsync(string secretStoreComponentName, string key,
        List<string> keys);
}
