/*
 * Publishes events by type and returns observable streams per event type.
 */
using System;

namespace Synchronizer.Common.Events
{
    public interface IEventPublisher
    {
        void Publish<TEvent>(TEvent sampleEvent);

        IObservable<TEvent> GetEvent<TEvent>();
    }
}
