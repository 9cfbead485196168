using Core.Shared.Models;

namespace Core.Shared.Interfaces.EventBus;

/// <summary>
/// Contravariant in the event type, so a handler for a base event can also receive derived events.
/// </summary>
public interface IIntegrationEventHandler<in TIntegrationEvent> : IIntegrationEventHandler where TIntegrationEvent : IntegrationEvent
{
    Task Handle(TIntegrationEvent @event);
}
