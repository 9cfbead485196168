/*
 * Chooses where logs are written: to a file, to a database, or to both.
 */
namespace Core.Shared.Logger;

public enum LogSourceType
{
    File,
    FileAndDb,
    Db
}
