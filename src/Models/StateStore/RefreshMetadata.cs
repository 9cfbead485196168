/*
 * Refresh schedule for one cache key. The constructor sets NextRefreshUtc to the current time plus
 * the interval, for example 15 minutes after creation. ShouldRefresh becomes true once that time
 * has passed, as long as IsRefreshing is false. Nothing in this class moves the schedule forward
 * afterwards.
 */
namespace Core.Shared.Models.StateStore;


public class RefreshMetadata
{
    public string Key { get; set; } = string.Empty;
    public DateTime LastRefreshUtc { get; set; } = DateTime.UtcNow;
    public DateTime NextRefreshUtc { get; set; }
    public int RefreshIntervalMinutes { get; set; }
    public DateTime CreatedUtc { get; set; } = DateTime.UtcNow;
    public bool IsRefreshing { get; set; }

    public RefreshMetadata(string key, int refreshIntervalMinutes)
    {
        Key = key;
        RefreshIntervalMinutes = refreshIntervalMinutes;
        NextRefreshUtc = DateTime.UtcNow.AddMinutes(refreshIntervalMinutes);
    }

    // Check if cache should be refreshed
    public bool ShouldRefresh => DateTime.UtcNow >= NextRefreshUtc && !IsRefreshing;
}
