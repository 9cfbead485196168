/*
 * Two source kinds, Factory and Cache; Factory is 0 and so the default.
 */
namespace Core.Shared.Enums
{
    public enum DataSourceType
    {
        Factory,
        Cache
    }
}
