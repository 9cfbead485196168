/*
 * Base record for events published between services. Both constructors stamp a fresh Guid and the
 * current UTC time. EnvironmentValue and ServiceName take their defaults from EnvironmentExtension
 * when the instance is built.
 */
using Core.Shared.Interfaces;
using Core.Shared.Models.Common;

namespace Core.Shared.Models;

/// <summary>
/// Base Message Class For Messageing between Domain Layer without reference
/// </summary>
public record IntegrationEvent
{
    public IntegrationEvent()
    {
        this.IntegrationEventId = Guid.NewGuid();
        this.CreationDate = DateTime.UtcNow;
    }

    /// <summary>
    /// Newtonsoft.Json uses this constructor when deserializing and fills its parameters from JSON
    /// values with matching names. PubsubName and TopicName have private setters, so only this
    /// constructor sets them, and the parameterless one leaves them null.
    /// </summary>
    [Newtonsoft.Json.JsonConstructor]
    public IntegrationEvent(string pubsubName,string topicName, string? controllerName = default)
    {
        this.IntegrationEventId = Guid.NewGuid();
        this.CreationDate = DateTime.UtcNow;
        this.TopicName = topicName;
        this.PubsubName = pubsubName;
        this.ControllerName = controllerName;
    }

    /// <summary>
    /// Sealed, so derived records keep this form instead of a compiler-made ToString.
    /// </summary>
    public sealed override string ToString()
    {
        return $"[{ServiceName}]-[{GetType().Name}]";
    }

    public bool SendMessageToDefaultPubSub = true;
    public Guid IntegrationEventId { get; private set; }
    public DateTime CreationDate { get; private set; }

    public string EnvironmentValue { get; protected set; } = EnvironmentExtension.GetEnvironmentName();
    public string TraceId { get; set; }
    public string ServiceName { get; set; } = EnvironmentExtension.GetServiceName(false);
    public string PubsubName { get; private set; }
    public string TopicName { get; private set; }
    public string? ControllerName { get; set; }
    public HeaderContext HeaderContext { get; set; } = new();
}
