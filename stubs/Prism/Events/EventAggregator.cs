// Stand-in for Prism (Prism.Core), which no registry serves here: only the members the suite calls.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Prism.Events
{
    /// <summary>Hands out one event object per event type, shared by publishers and subscribers.</summary>
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

        // The context of the thread that built the aggregator (the UI thread) serves ThreadOption.UIThread.
        private readonly SynchronizationContext synchronizationContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (events)
            {
                if (!events.TryGetValue(typeof(TEventType), out var existing))
                {
                    existing = new TEventType { SynchronizationContext = synchronizationContext };
                    events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }

    /// <summary>Where a subscriber's action runs when the event is published.</summary>
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }

    /// <summary>Identifies a subscription; disposing it unsubscribes.</summary>
    public sealed class SubscriptionToken : IDisposable
    {
        private Action<SubscriptionToken> unsubscribe;

        public SubscriptionToken(Action<SubscriptionToken> unsubscribe)
        {
            this.unsubscribe = unsubscribe;
        }

        public void Dispose()
        {
            unsubscribe?.Invoke(this);
            unsubscribe = null;
        }
    }
}
