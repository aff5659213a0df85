using System;
using System.Windows;
using System.Windows.Interactivity;

namespace GalreRex.Mail.Wpf.Extensions
{
    /// <summary>
    /// An extended EventTrigger to use routed events.
    /// </summary>
    public class RoutedEventTrigger : EventTriggerBase<DependencyObject>
    {
        private RoutedEvent _routedEvent;
        private FrameworkElement _attachedElement;
        private RoutedEvent _attachedEvent;

        /// <summary>
        /// Gets or sets the RoutedEvent to monitor.
        /// </summary>
        public RoutedEvent RoutedEvent
        {
            get
            {
                return _routedEvent;
            }
            set
            {
                _routedEvent = value;
            }
        }

        /// <summary>
        /// Called after the trigger is attached to an AssociatedObject.
        /// </summary>
        protected override void OnAttached()
        {
            // When the trigger sits on a Behavior, the handler goes on the element that the
            // Behavior is attached to, not on the Behavior itself.
            var behavior = AssociatedObject as Behavior;
            var associatedElement = AssociatedObject as FrameworkElement;
            if (behavior != null)
            {
                associatedElement = ((IAttachedObject)behavior).AssociatedObject as FrameworkElement;
            }

            if (associatedElement == null)
            {
                throw new ArgumentException("Routed Event trigger can only be associated to framework elements");
            }

            // RoutedEvent must be set before attaching; if it is null, no handler is added, and
            // setting it later does not add one.
            if (RoutedEvent != null)
            {
                associatedElement.AddHandler(RoutedEvent, new RoutedEventHandler(OnRoutedEvent));
                _attachedElement = associatedElement;
                _attachedEvent = RoutedEvent;
            }
        }

        /// <summary>
        /// Called when the trigger is being detached from its AssociatedObject.
        /// </summary>
        protected override void OnDetaching()
        {
            if (_attachedElement != null && _attachedEvent != null)
            {
                _attachedElement.RemoveHandler(_attachedEvent, new RoutedEventHandler(OnRoutedEvent));
            }

            _attachedElement = null;
            _attachedEvent = null;
        }

        private void OnRoutedEvent(object sender, RoutedEventArgs args)
        {
            OnEvent(args);
        }

        /// <summary>
        /// Returns the name of the RoutedEvent associated with the trigger.
        /// </summary>
        /// <returns>name of the RoutedEvent</returns>
        protected override string GetEventName()
        {
            return RoutedEvent.Name;
        }
    }
}
