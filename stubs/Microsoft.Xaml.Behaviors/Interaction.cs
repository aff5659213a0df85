// Stand-in for Microsoft.Xaml.Behaviors, which no registry serves here: only the members the suite calls.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>The behaviors of an element: each one added is attached to it, each one removed detached.</summary>
    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        private readonly List<Behavior> attached = new List<Behavior>();
        private DependencyObject owner;

        public BehaviorCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += (s, e) => Synchronize();
        }

        internal void Attach(DependencyObject dependencyObject)
        {
            owner = dependencyObject;
            Synchronize();
        }

        private void Synchronize()
        {
            if (owner == null)
            {
                return;
            }
            foreach (var behavior in attached.Except(this).ToList())
            {
                behavior.Detach();
                attached.Remove(behavior);
            }
            foreach (var behavior in this.Except(attached).ToList())
            {
                behavior.Attach(owner);
                attached.Add(behavior);
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection();
        }
    }

    /// <summary>The triggers of an element: each one added is attached to it.</summary>
    public sealed class TriggerCollection : FreezableCollection<TriggerBase>
    {
        private DependencyObject owner;

        public TriggerCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += (s, e) => Synchronize();
        }

        internal void Attach(DependencyObject dependencyObject)
        {
            owner = dependencyObject;
            Synchronize();
        }

        private void Synchronize()
        {
            foreach (IAttachedObject trigger in this)
            {
                if (owner != null && trigger.AssociatedObject == null)
                {
                    trigger.Attach(owner);
                }
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new TriggerCollection();
        }
    }

    public static class Interaction
    {
        private static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new FrameworkPropertyMetadata(null));

        /// <summary>The triggers of the element, created and attached on first use.</summary>
        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection();
                obj.SetValue(TriggersProperty, triggers);
                triggers.Attach(obj);
            }
            return triggers;
        }

        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new FrameworkPropertyMetadata(null));

        /// <summary>The behaviors of the element, created and attached on first use.</summary>
        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsProperty, behaviors);
                behaviors.Attach(obj);
            }
            return behaviors;
        }
    }
}
