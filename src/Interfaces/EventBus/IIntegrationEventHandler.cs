using Core.Shared.Models;

namespace Core.Shared.Interfaces.EventBus;

/// <summary>
/// Non-generic base, so handlers of every event type can be found as one kind.
/// </summary>
public interface IIntegrationEventHandler
{
}

/// <summary>
/// Contravariant in the event type, so a handler for a base event can also receive derived events.
/// </summary>
public interface IIntegrationEventHandler<in TIntegrationEvent> : IIntegrationEventHandler where TIntegrationEvent : IntegrationEvent
{
    Task Handle(TIntegrationEvent @event);
}
