/*
 * Describes a state store entry with no payload. It holds a Guid fixed per instance, a UTC
 * creation time, an optional expiry with a TTL flag, the key and the ASPNETCORE_ENVIRONMENT value
 * read at construction.
 */
using Core.Shared.Enums;
using Core.Shared.Interfaces;


namespace Core.Shared.Models.StateStore.Model;

public class State: IState
{
    public const string StoreName = "zenritor-statestore";
    
    /// <summary>
    /// Get-only, so it is set in the constructors and never changes afterwards.
    /// </summary>
    public Guid StateId { get;}
    
    public DateTime CreationDateUtc { get; set; } = DateTime.UtcNow;
    public DateTime? ExpireDateUtc { get; set; }
    public string EnvironmentValue { get; protected set; } = 
        Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT");
    public string? Key { get; set; }
    public bool HasData { get; set; }
    public bool UseExpireDateAsTTL { get; set; }
    public bool IsError { get; set; }
    public DataSourceType DataSource { get; set; }
    
    public State(string key)
    {
        this.StateId = Guid.NewGuid();
        this.Key = key;
    }

    protected State(string key, DateTime? expireDateUtc = null, bool useExpireDateAsTTL = false)
    {
        this.StateId = Guid.NewGuid();
        // Sets the creation time again at construction, replacing the value from the initializer.
        this.CreationDateUtc = DateTime.UtcNow;
        this.Key = key;
        this.ExpireDateUtc = expireDateUtc;
        this.UseExpireDateAsTTL = useExpireDateAsTTL;
    }
    
    

}
