/*
 * Holds the names shared by the messaging, state store, remote configuration and HTTP header code,
 * plus a settable temp directory and file size thresholds. GetDispatchersStateStoreKeyList scans
 * this assembly by reflection for types whose name ends in "Dispatcher" and whose namespace
 * contains "Application.Dispatchers". GetStateStoreKeyList runs the same scan and then appends the
 * fixed keys from List that are not already present.
 */
using System.Collections.Generic;
using System.Linq;

namespace Core.Shared;

/// <summary>
/// Any constant value defined here should also be added in the multiple DaprStateStore components, check in Zenritor.Flow.Host
/// </summary>
public class AppConstants
{
    // Pub Sub
    public const string PubSubName = "zenritor-pubsub";
    /// <summary>
    /// Each messaging area gets its own pub/sub component name alongside the shared PubSubName.
    /// </summary>
    public const string BillPaymentsPubSubName = "zenritor-pubsub-billpayments";
    public const string NotificationPubSubName = "zenritor-pubsub-notification";
    public const string LotteryGamesPubSubName = "zenritor-pubsub-lotterygames";

    // Topic names (must start with platform ID)
    public const string TopicNamePrefix = "Zenritor";
    /// <summary>
    /// Each area prefix starts with TopicNamePrefix, as the rule above requires.
    /// </summary>
    public const string BillPaymentsTopicNamePrefix = "Zenritor-BillPayments";
    public const string LotteryGamesTopicNamePrefix = "Zenritor-LotteryGames";
    public const string NotificationTopicNamePrefix = "Zenritor-Notification";

    public const string HostHangfireQueueName = "host";

    // Dapr Host components
    public const string HostDaprStateStore = "host-statestore";
    public const string UseVaultDaprStateKey = "use-vault";

    // Dapr Host Remote Configs
    public const string DatabaseSettings = "database-settings";
    public const string HangfireSettings = "hangfire-settings";

    // HTTP headers and logging
    public const string HttpTraceIdHeaderKey = "X-TraceId";
    public const string ContentLoggingTypes = "D-ContentLoggingTypes";
    public const string LogMaskExclude = "D-Log-Mask-Exclude";
    public const string LogMaskInclude = "D-Log-Mask-Include";
    public const string HttpGroupIdHeaderKey = "X-GroupId";
    public const string HttpAuthorizationHeaderKey = "Authorization";
    public const string HttpSendNotificationHeaderKey = "X-SendNotification";
    public const string InvalidResponse = "Invalid response message";
    public const string ContentLoggingDisabledText = "#Content Logging Disabled#";

    /// <summary>
    /// This is static and settable, so a value assigned anywhere is seen by the whole process. It
    /// stays null until something assigns it.
    /// </summary>
    public static string? TEMP_DIRECTORY {get; set;}

    // Dapr dispatcher components
    public static IEnumerable<string> List()
    {
        // A new list is built on every call, so a caller that edits the result cannot change the
        // fixed key set.
        return new List<string>
        {
            UseVaultDaprStateKey,
        };
    }

    public static List<string> GetStateStoreKeyList()
    {
        // Combine dispatchers with list from AppConstants
        var dispatchers = typeof(AppConstants).Assembly.GetTypes()
            .Where(t => t.Name.EndsWith("Dispatcher") &&
                       t.Namespace != null && t.Namespace.Contains("Application.Dispatchers"))
            .Select(x => x.Name).ToList();
        // The fixed keys go after the reflected type names. For example, dispatchers
        // [FooDispatcher] plus [use-vault] gives [FooDispatcher, use-vault].
        var list = List();
        foreach (string item in list)
        {
            // Contains is an exact, case-sensitive match, so a fixed key already in the list is
            // not added a second time.
            if (!dispatchers.Contains(item))
            {
                dispatchers.Add(item);
            }
        }
        return dispatchers;
    }

    public static List<string> GetDispatchersStateStoreKeyList()
    {
        // This uses the same filter as GetStateStoreKeyList but leaves out the fixed keys from
        // List.
        return typeof(AppConstants).Assembly.GetTypes()
            .Where(t => t.Name.EndsWith("Dispatcher") &&
                       t.Namespace != null && t.Namespace.Contains("Application.Dispatchers"))
            .Select(x => x.Name).ToList();
    }

    // FILE PROCESSING SIZE THRESHOLDS
    public static long LARGE_FILE_THRESHOLD = 52428800; // (50 * 1024 *1024) bytes
    /// <summary>
    /// These are static fields rather than constants, so they can be reassigned at runtime. As set
    /// here they run from small through medium to large.
    /// </summary>
    public static long MEDIUM_FILE_THRESHOLD = 10485760; // (10 * 1024 *1024) bytes
    public static long SMALL_FILE_THRESHOLD = 1048576; // (1 * 1024 *1024) bytes
}
