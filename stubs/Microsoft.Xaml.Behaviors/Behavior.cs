// Stand-in for Microsoft.Xaml.Behaviors, which no registry serves here: only the members the suite calls.
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>Adds behaviour to the element it is attached to, through Interaction.GetBehaviors.</summary>
    public abstract class Behavior : AttachableBase
    {
        internal Behavior(System.Type associatedType)
            : base(associatedType)
        {
        }
    }

    public abstract class Behavior<T> : Behavior
        where T : DependencyObject
    {
        protected Behavior()
            : base(typeof(T))
        {
        }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    /// <summary>An action that a trigger on the element runs with the trigger's parameter.</summary>
    public abstract class TriggerAction : AttachableBase
    {
        internal TriggerAction(System.Type associatedType)
            : base(associatedType)
        {
        }

        protected abstract void Invoke(object parameter);

        internal void CallInvoke(object parameter) => Invoke(parameter);
    }

    public abstract class TriggerAction<T> : TriggerAction
        where T : DependencyObject
    {
        protected TriggerAction()
            : base(typeof(T))
        {
        }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }
}
