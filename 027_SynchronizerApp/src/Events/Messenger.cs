/*
 * Routes in-process events by type: each event type gets one Rx subject, created the first time
 * GetEvent asks for it, and Publish pushes values into that subject. Subscribers receive only an
 * observable view, so they cannot push events themselves.
 */
using Synchronizer.Common.Events;
using System;
using System.Collections.Concurrent;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace SynchronizerApp.Events;

public class Messenger : IMessenger
{
    private readonly ConcurrentDictionary<Type, object> subjects;

    public Messenger()
    {
        subjects = new ConcurrentDictionary<Type, object>();
    }

    public IObservable<TEvent> GetEvent<TEvent>()
    {
        return ((ISubject<TEvent>)subjects.GetOrAdd(typeof(TEvent), t => new Subject<TEvent>())).AsObservable();
    }

    public void Publish<TEvent>(TEvent sampleEvent)
    {
        // Publish never creates a subject, so an event sent before any GetEvent call for the same
        // TEvent is dropped; the lookup uses the static type argument, not the runtime type of the
        // value.
        if (subjects.TryGetValue(typeof(TEvent), out var subject))
            ((ISubject<TEvent>)subject).OnNext(sampleEvent);
    }
}
