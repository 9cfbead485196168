/*
 * Metadata carried by stored state entries, such as the key, creation and expiry times, data
 * source and error flag. IState<T> adds the typed Data payload.
 */
using Core.Shared.Enums;

namespace Core.Shared.Interfaces;

public interface IState
{
    const string StoreName = "zenritor-statestore";

    DateTime? ExpireDateUtc { get; set; }
    DateTime CreationDateUtc { get; set; }
    bool UseExpireDateAsTTL { get; set; }
    string EnvironmentValue { get; }
    string Key { get; set; }
    bool HasData { get; set; }
    bool IsError { get; set; }
    DataSourceType DataSource { get; set; }
}

public interface IState<T> : IState
{
    T Data { get; set; }
}
