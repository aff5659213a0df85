// Stand-in for Prism (Prism.Core), which no registry serves here: only the members the suite calls.
using System;

namespace Prism.Events
{
    /// <summary>An event that carries a payload of type TPayload to its subscribers.</summary>
    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return Subscribe(action, ThreadOption.PublisherThread);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive)
        {
            return Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);
        }

        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive = false, Predicate<TPayload> filter = null)
        {
            return InternalSubscribe(action, threadOption, keepSubscriberReferenceAlive, filter == null ? (Func<object, bool>)null : p => filter((TPayload)p));
        }

        public virtual void Publish(TPayload payload)
        {
            InternalPublish(payload, true);
        }

        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            InternalUnsubscribe(subscriber);
        }

        public virtual bool Contains(Action<TPayload> subscriber)
        {
            return InternalContains(subscriber);
        }
    }

    /// <summary>An event without payload.</summary>
    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action)
        {
            return Subscribe(action, ThreadOption.PublisherThread);
        }

        public virtual SubscriptionToken Subscribe(Action action, ThreadOption threadOption, bool keepSubscriberReferenceAlive = false)
        {
            return InternalSubscribe(action, threadOption, keepSubscriberReferenceAlive, null);
        }

        public virtual void Publish()
        {
            InternalPublish(null, false);
        }

        public virtual void Unsubscribe(Action subscriber)
        {
            InternalUnsubscribe(subscriber);
        }

        public virtual bool Contains(Action subscriber)
        {
            return InternalContains(subscriber);
        }
    }
}
