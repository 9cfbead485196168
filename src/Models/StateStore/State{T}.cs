/*
 * Describes one entry in a shared state store that holds a typed payload. Each instance gets its
 * own new identifier, a UTC creation time, an optional expiry and the hosting environment, all
 * captured when it is created.
 */
using Core.Shared.Enums;
using Core.Shared.Interfaces;


namespace Core.Shared.Models.StateStore;
public record State<T> : IState<T>
{
    public const string StoreName = "zenritor-statestore";

    /// <summary>
    /// Set only in the constructors, so each instance gets a new Guid that later code cannot
    /// change.
    /// </summary>
    private readonly Guid _stateId; 
    public Guid StateId => this._stateId;
    
    public DateTime CreationDateUtc { get; set; } = DateTime.UtcNow;
    public DateTime? ExpireDateUtc { get; set; }
    /// <summary>
    /// Read from the environment once per instance; it is null when ASPNETCORE_ENVIRONMENT is
    /// unset.
    /// </summary>
    public string EnvironmentValue { get; protected set; } = 
        Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT");
    public string? Key { get; set; }
    public bool HasData { get; set; }
    public T? Data { get; set; }
    public bool UseExpireDateAsTTL { get; set; }
    public bool IsError { get; set; }
    public DataSourceType DataSource { get; set; }
    
    public State(string key)
    {
        this._stateId = Guid.NewGuid();
        this.Key = key;
    }

    /// <summary>
    /// Lets derived types also set an expiry and whether it serves as the TTL; these default to no
    /// expiry and false.
    /// </summary>
    protected State(string key, DateTime? expireDateUtc = null, bool useExpireDateAsTTL = false)
    {
        this._stateId = Guid.NewGuid();
        this.Key = key;
        this.ExpireDateUtc = expireDateUtc;
        this.UseExpireDateAsTTL = useExpireDateAsTTL;
    }
    
    
}
