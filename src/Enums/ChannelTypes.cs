/*
 * Channel types with fixed numeric values; OTHER is 0 and so the default.
 */
namespace Core.Shared.Enums
{
    /// <summary>
    /// Kanal Tipleri
    /// </summary>
    public enum ChannelTypes
    {
        OTHER = 0,
        INTERNET = 1,
        BATCH = 2,
        MOBILE = 3,
        CALLCENTER = 4,
        SUBE = 5
    }
}
