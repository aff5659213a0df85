// Stand-in for Microsoft.Xaml.Behaviors, which no registry serves here: only the members the suite calls.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>A trigger on an element (Interaction.GetTriggers) with the actions it runs.</summary>
    public abstract class TriggerBase : AttachableBase
    {
        internal TriggerBase()
            : base(typeof(System.Windows.DependencyObject))
        {
        }

        public List<TriggerAction> Actions { get; } = new List<TriggerAction>();
    }

    /// <summary>Runs its actions, with the event's arguments, each time its source object raises the named event.</summary>
    public class EventTrigger : TriggerBase
    {
        private readonly string eventName;
        private object sourceObject;

        public EventTrigger()
            : this("Loaded")
        {
        }

        public EventTrigger(string eventName)
        {
            this.eventName = eventName;
        }

        public object SourceObject
        {
            get => sourceObject;
            set
            {
                var handler = typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);
                if (sourceObject != null)
                {
                    var old = sourceObject.GetType().GetEvent(eventName);
                    old.RemoveEventHandler(sourceObject, Delegate.CreateDelegate(old.EventHandlerType, this, handler));
                }
                sourceObject = value;
                if (value != null)
                {
                    var raised = value.GetType().GetEvent(eventName);
                    raised.AddEventHandler(value, Delegate.CreateDelegate(raised.EventHandlerType, this, handler));
                }
            }
        }

        private void OnEvent(object sender, EventArgs e)
        {
            foreach (var action in Actions)
            {
                action.CallInvoke(e);
            }
        }
    }
}
