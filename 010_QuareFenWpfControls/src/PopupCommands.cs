/*
 * Registers a bubbling Close routed event and its argument type, which carries a command parameter
 * and a CloseAll flag to listeners up the element tree.
 */
using System;
using System.Windows;

namespace QuareFen.Wpf.Controls
{
    public static class PopupCommands
    {
        internal static readonly RoutedEvent CloseEvent = EventManager.RegisterRoutedEvent("Close", RoutingStrategy.Bubble, typeof(EventHandler<RoutedEventCommandEventArgs>), typeof(PopupCommands));
    }

    internal sealed class RoutedEventCommandEventArgs : RoutedEventArgs
    {
        internal RoutedEventCommandEventArgs(RoutedEvent routedEvent, object parameter, bool closeAllEvent): base(routedEvent)
        {
            CommandParameter = parameter;
            CloseAll = closeAllEvent;
        }

        public object CommandParameter
        {
            get;
            private set;
        }

        public bool CloseAll
        {
            get;
            private set;
        }

        /// <summary>
        /// Calls the typed handler directly instead of the base class's generic invocation, passing
        /// the target as the sender.
        /// </summary>
        protected override void InvokeEventHandler(Delegate genericHandler, object target)
        {
            ((EventHandler<RoutedEventCommandEventArgs>)(genericHandler))((target as DependencyObject), this);
        }
    }
}
