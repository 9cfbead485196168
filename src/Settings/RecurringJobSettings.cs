namespace Core.Shared.Settings;

/// <summary>
/// Recurring job options by job class name, bound by the service from configuration.
/// </summary>
public class RecurringJobSettings : Dictionary<string, RecurringJobOption>
{
}

public class RecurringJobOption
{
    public string? CronExpression { get; set; }
    public string? QueueName { get; set; }
    public bool IsDisabled { get; set; }
}
