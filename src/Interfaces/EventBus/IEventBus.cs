using Core.Shared.Models;

namespace Core.Shared.Interfaces.EventBus;

/// <summary>
/// Event publishing over Dapr pub/sub. Overloads without pubSubName use the default component.
/// </summary>
public interface IEventBus
{
    /// <summary>
    /// Publish an Integration Event
    /// </summary>
    Task PublishAsync(IntegrationEvent integrationEvent);
    
    /// <summary>
    /// Publish a custom event to an arbitrary topic
    /// </summary>
    Task PublishAsync<TData>(string topic, TData data);
    
    /// <summary>
    /// Publish a custom event to an arbitrary topic and a custom PubSub component
    /// </summary>
    Task PublishToAsync<TData>(string pubSubName, string topic, TData data);

    /// <summary>
    /// Publish raw payload bytes to an arbitrary topic.
    /// </summary>
    Task PublishRawAsync(string topic, ReadOnlyMemory<byte> data, string dataContentType = "application/json", IReadOnlyDictionary<string, string> metadata = null);

    /// <summary>
    /// Publish raw payload bytes to an arbitrary topic on a specific pub/sub component.
    /// </summary>
    Task PublishRawToAsync(string pubSubName, string topic, ReadOnlyMemory<byte> data, string dataContentType = "application/json", IReadOnlyDictionary<string, string> metadata = null);
}
