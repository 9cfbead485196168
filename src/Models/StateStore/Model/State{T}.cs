/*
 * Carries a value of type T with entry metadata: a new identifier per instance, creation time,
 * optional expiry, error and has-data flags, and where the data came from.
 */
using Core.Shared.Enums;
using Core.Shared.Interfaces;

namespace Core.Shared.Models.StateStore.Model;

public class State<T> : IState<T>
{
    public const string StoreName = "zenritor-statestore";
    public Guid StateId { get; }
    public DateTime CreationDateUtc { get; set; }=DateTime.UtcNow;

    public DateTime? ExpireDateUtc { get; set; }
    public string Key { get; set; }
    public bool HasData  { get; set; }
    public T? Data { get; set; }
    /// <summary>
    /// Read from the process environment when the instance is created; it is null if the variable
    /// is unset.
    /// </summary>
    public string EnvironmentValue { get; protected set; } = Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT");

    public bool UseExpireDateAsTTL { get; set; }
    public bool IsError { get; set; }

    public DataSourceType DataSource  { get; set; }

    public State(string key)
    {
        StateId = Guid.NewGuid();
        Key = key;
    }

    /// <summary>
    /// Only derived types can set the expiry and the TTL flag at construction; the public
    /// constructor leaves both at their defaults.
    /// </summary>
    protected State(string key, DateTime? expireDateUtc = null, bool useExpireDateAsTTL = false)
    {
        StateId = Guid.NewGuid();
        Key = key;
        ExpireDateUtc = expireDateUtc;
        UseExpireDateAsTTL = useExpireDateAsTTL;
    }

}
