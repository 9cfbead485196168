namespace Core.Shared.Configuration;

public class StateStoreOptions
{
	/// <summary>
	/// When true, the in-memory cache layer is skipped.
	/// </summary>
	public bool DisableMemoryCache { get; set; }

	public bool EnableLock { get; set; }

	/// <summary>
	/// Applies together with EnableLock. LockStoreName names the store that holds the locks.
	/// </summary>
	public bool EnableDistributedLock { get; set; }

	public string? LockStoreName { get; set; }

	/// <summary>
	/// Default refresh interval in minutes for cached queries (default: 30 minutes)
	/// </summary>
	public int DefaultRefreshIntervalMinutes { get; set; } = 30;

	/// <summary>
	/// Default TTL in seconds for cached queries (default: 3600 seconds / 1 hour)
	/// </summary>
	public int DefaultTtlSeconds { get; set; } = 3600;

	/// <summary>
	/// Enable background refresh processor
	/// </summary>
	public bool BackgroundRefreshEnabled { get; set; } = true;

	/// <summary>
	/// Background refresh check interval in minutes (default: 5 minutes)
	/// </summary>
	public int BackgroundRefreshCheckIntervalMinutes { get; set; } = 5;

	/// <summary>
	/// Maximum number of concurrent refresh operations
	/// </summary>
	public int MaxConcurrentRefreshes { get; set; } = 10;

	/// <summary>
	/// Timeout for individual refresh operations in seconds
	/// </summary>
	public int RefreshTimeoutSeconds { get; set; } = 120;

	/// <summary>
	/// Enable retry on refresh failures
	/// </summary>
	public bool EnableRetryOnRefreshFailure { get; set; } = true;

	/// <summary>
	/// Maximum number of retry attempts for failed refreshes
	/// </summary>
	public int RefreshRetryAttempts { get; set; } = 3;

	/// <summary>
	/// Delay between retry attempts in seconds
	/// </summary>
	public int RefreshRetryDelaySeconds { get; set; } = 5;

	/// <summary>
	/// Enable verbose logging for refresh operations
	/// </summary>
	public bool EnableRefreshLogging { get; set; } = true;

	/// <summary>
	/// Custom refresh intervals for specific query keys (in minutes)
	/// </summary>
	public Dictionary<string, int> CustomRefreshIntervals { get; set; } = new();

	/// <summary>
	/// Query keys that should not be auto-refreshed
	/// </summary>
	public HashSet<string> ExcludedKeys { get; set; } = [];

	#region Advanced Options

	/// <summary>
	/// Enable automatic retry for failed operations
	/// </summary>
	public bool RetryEnabled { get; set; } = true;

	/// <summary>
	/// Timeout in seconds for acquiring a lock
	/// </summary>
	public int LockTimeoutSeconds { get; set; } = 30;

	/// <summary>
	/// Expiry in seconds for distributed locks
	/// </summary>
	public int DistributedLockExpirySeconds { get; set; } = 60;

	/// <summary>
	/// Poll interval in milliseconds when waiting for a distributed lock to release
	/// </summary>
	public int DistributedLockPollIntervalMilliseconds { get; set; } = 200;

	#endregion

	/// <summary>
	/// Copies the object with fresh collections, so a change to the copy's dictionary or set does
	/// not alter this instance.
	/// </summary>
	public StateStoreOptions Clone()
	{
		// MemberwiseClone copies references, so every collection property must be replaced below.
		// Any new reference-typed option needs the same treatment.
		var clone = (StateStoreOptions)MemberwiseClone();
		clone.CustomRefreshIntervals = new Dictionary<string, int>(CustomRefreshIntervals);
		clone.ExcludedKeys = new HashSet<string>(ExcludedKeys);
		return clone;
	}
}
