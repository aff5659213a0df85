// Stand-in for Prism (Prism.Core), which no registry serves here: only the members the suite calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Prism.Events
{
    /// <summary>
    /// Keeps the subscriptions of one event. A subscriber is held weakly unless it asked to be
    /// kept alive; one whose target was collected is dropped at the next publish.
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<Subscription> subscriptions = new List<Subscription>();

        public SynchronizationContext SynchronizationContext { get; set; }

        protected SubscriptionToken InternalSubscribe(Delegate action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Func<object, bool> filter)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            if (threadOption == ThreadOption.UIThread && SynchronizationContext == null)
            {
                throw new InvalidOperationException("To use the UIThread option, the EventAggregator must be built on the UI thread.");
            }
            var token = new SubscriptionToken(Unsubscribe);
            lock (subscriptions)
            {
                subscriptions.Add(new Subscription(token, action, threadOption, keepSubscriberReferenceAlive, filter));
            }
            return token;
        }

        protected void InternalPublish(object payload, bool withPayload)
        {
            List<Subscription> current;
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => !s.IsAlive);
                current = subscriptions.ToList();
            }
            foreach (var subscription in current)
            {
                var action = subscription.GetAction();
                if (action == null || (subscription.Filter != null && !subscription.Filter(payload)))
                {
                    continue;
                }
                Action invoke = withPayload ? () => action.DynamicInvoke(payload) : (Action)(() => action.DynamicInvoke());
                switch (subscription.ThreadOption)
                {
                    case ThreadOption.UIThread:
                        SynchronizationContext.Post(_ => invoke(), null);
                        break;
                    case ThreadOption.BackgroundThread:
                        Task.Run(invoke);
                        break;
                    default:
                        invoke();
                        break;
                }
            }
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => s.Token == token);
            }
        }

        public virtual bool Contains(SubscriptionToken token)
        {
            lock (subscriptions)
            {
                return subscriptions.Any(s => s.Token == token);
            }
        }

        protected void InternalUnsubscribe(Delegate action)
        {
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => Equals(s.GetAction(), action));
            }
        }

        protected bool InternalContains(Delegate action)
        {
            lock (subscriptions)
            {
                return subscriptions.Any(s => Equals(s.GetAction(), action));
            }
        }

        private sealed class Subscription
        {
            private readonly Delegate strongAction;
            private readonly WeakReference weakTarget;
            private readonly MethodInfo method;
            private readonly Type delegateType;

            public Subscription(SubscriptionToken token, Delegate action, ThreadOption threadOption, bool keepAlive, Func<object, bool> filter)
            {
                Token = token;
                ThreadOption = threadOption;
                Filter = filter;
                if (keepAlive || action.Target == null)
                {
                    strongAction = action;
                }
                else
                {
                    weakTarget = new WeakReference(action.Target);
                    method = action.Method;
                    delegateType = action.GetType();
                }
            }

            public SubscriptionToken Token { get; }

            public ThreadOption ThreadOption { get; }

            public Func<object, bool> Filter { get; }

            public bool IsAlive => strongAction != null || weakTarget.IsAlive;

            public Delegate GetAction()
            {
                if (strongAction != null)
                {
                    return strongAction;
                }
                var target = weakTarget.Target;
                return target == null ? null : Delegate.CreateDelegate(delegateType, target, method);
            }
        }
    }
}
