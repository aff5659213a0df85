/*
 * Contract for sending an event value of any type; TEvent is unconstrained.
 */
namespace Synchronizer.Common.Events;

public interface IPublisher
{
    void Publish<TEvent>(TEvent sampleEvent);
}
