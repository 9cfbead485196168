/*
 * String keys that name database providers; each value is a lowercase identifier that differs from
 * its constant's name.
 */
namespace Core.Shared.Constants;

public class DbProviderKeys
{
    public const string MySql = "mysql";
    public const string Npgsql = "postgresql";
    public const string Oracle = "oracle";
    public const string SqLite = "sqlite";
    public const string SqlServer = "mssql";
    public const string InMemory = "inmemory";
}
