/*
 * Holds secret-vault connection settings and the per-store options behind them. StoreName and
 * SecretTypes return an explicitly set value first and otherwise fall back to the default store,
 * which GetDefaultStoreOptions picks by name. GetEffectiveStores turns either form of
 * configuration into one store list.
 */
namespace Core.Shared.Models.SecretStore;

public class VaultOptions
{
    private string? _storeName;
    private List<string>? _secretTypes;

    public bool Enabled { get; set; }
    public bool ReloadEnabled { get; set; }
    public string Address { get; set; }
    public string Token { get; set; }
    public string RootToken { get; set; }
    public string TokenPath { get; set; }
    public string Role { get; set; }
    public string Namespace { get; set; } = "ns1/ns2/";
    public string DefaultStore { get; set; }
    public List<VaultStoreOptions> Stores { get; set; } = new();
    
    /// <summary>
    /// Returns null when Stores is null or empty. With no DefaultStore it takes the first store.
    /// With a DefaultStore that matches no store name it also returns null.
    /// </summary>
    private VaultStoreOptions? GetDefaultStoreOptions()
    {
        if (Stores == null || !Stores.Any()) return null;
        if (string.IsNullOrWhiteSpace(DefaultStore)) return Stores.FirstOrDefault();
        return Stores.FirstOrDefault(x => x.StoreName == DefaultStore);
    }
    
    /// <summary>
    /// Checks the explicit value, then the default store's EnginePath, then Secret.StoreName, so a
    /// store whose EnginePath is null falls through to the constant.
    /// </summary>
    public string StoreName
    {
        get
        {
            if (!string.IsNullOrWhiteSpace(_storeName)) return _storeName;
            return GetDefaultStoreOptions()?.EnginePath ?? Secret.StoreName;
        }
        set => _storeName = value;
    }
    
    /// <summary>
    /// An explicitly assigned empty list is kept as is; only null falls back to the default store.
    /// </summary>
    public List<string> SecretTypes
    {
        get
        {
            if (_secretTypes != null) return _secretTypes;
            return GetDefaultStoreOptions()?.SecretTypes ?? new List<string>();
        }
        set => _secretTypes = value;
    }

    /// <summary>
    /// When Stores has entries they are returned unchanged. Otherwise a single store is built from
    /// the resolved StoreName, with EnginePath equal to that name, or an empty list is returned if
    /// the name is blank.
    /// </summary>
    public IReadOnlyList<VaultStoreOptions> GetEffectiveStores()
    {
        if (Stores is { Count: > 0 })
            return Stores;

        var stores = new List<VaultStoreOptions>();

        if (!string.IsNullOrWhiteSpace(StoreName))
        {
            stores.Add(new VaultStoreOptions
            {
                StoreName = StoreName,
                EnginePath = StoreName,
                SecretTypes = SecretTypes ?? []
            });
        }

        return stores;
    }
}

public class VaultStoreOptions
{
    public string StoreName { get; set; } = string.Empty;

    public string? EnginePath { get; set; }

    public List<string> SecretTypes { get; set; } = [];

    /// <summary>
    /// Blank or whitespace EnginePath falls back to StoreName, e.g. EnginePath " " with StoreName
    /// "kv" gives "kv".
    /// </summary>
    public string ResolveEnginePath() => !string.IsNullOrWhiteSpace(EnginePath)
        ? EnginePath
        : StoreName;
}
