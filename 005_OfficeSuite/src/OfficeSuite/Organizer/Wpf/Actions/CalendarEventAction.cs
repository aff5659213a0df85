using System.Windows;
using QuareFen.Wpf.InteractionRequest;
using Microsoft.Xaml.Behaviors;
using OfficeSuite.Organizer.Wpf.Models.Notifications;

namespace OfficeSuite.Organizer.Wpf.Actions;

/// <summary>
/// Base of the calendar's event actions: on an interaction request whose context is its notification, runs the action
/// for the window that holds the associated element and sends its result to the request's callback.
/// </summary>
public abstract class CalendarEventAction<TNotification, TResult> : TriggerAction<FrameworkElement>
    where TNotification : EventNotification
{
    protected abstract TResult ProcessEventNotifications(TNotification notification, Window parentWindow);

    protected override void Invoke(object parameter)
    {
        if (parameter is InteractionRequestedEventArgs<TResult> args && args.Context is TNotification notification)
        {
            args.Callback(this.ProcessEventNotifications(notification, Window.GetWindow(this.AssociatedObject)));
        }
    }
}
