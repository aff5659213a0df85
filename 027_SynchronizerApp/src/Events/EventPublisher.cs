/*
 * In-process publish/subscribe hub that keeps one Rx subject per event type, created the first
 * time that type's stream is requested.
 */
using Synchronizer.Common.Events;
using System;
using System.Collections.Concurrent;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace SynchronizerApp.Events
{
    public class EventPublisher : IEventPublisher
    {
        private readonly ConcurrentDictionary<Type, object> subjects;

        public EventPublisher()
        {
            subjects = new ConcurrentDictionary<Type, object>();
        }

        public IObservable<TEvent> GetEvent<TEvent>()
        {
            // AsObservable hides the subject, so subscribers cannot push events; lookup is by the
            // exact type argument, so base-type and derived-type events use separate streams.
            return ((ISubject<TEvent>)subjects.GetOrAdd(typeof(TEvent), t => new Subject<TEvent>())).AsObservable();
        }

        public void Publish<TEvent>(TEvent sampleEvent)
        {
            object source;
            // If no GetEvent call has been made for this type, there is no subject and the event
            // is dropped.
            if (subjects.TryGetValue(typeof(TEvent), out source))
            {
                ((ISubject<TEvent>)source).OnNext(sampleEvent);
            }
        }
    }
}
