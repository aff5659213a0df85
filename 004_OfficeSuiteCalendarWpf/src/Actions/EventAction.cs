/*
 * Base for WPF trigger actions attached to a FrameworkElement that turn a typed event notification
 * into a result, with access to an appointment window factory.
 */
using System.Windows;
using System.Windows.Interactivity;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces.Appointments;
using OfficeSuite.Organizer.Wpf.Models.Notifications;

namespace OfficeSuite.Calendar.Wpf.Actions
{
    public abstract class EventAction<TEventData, TNotification, TResult> :
        TriggerAction<FrameworkElement>
        where TEventData : EventData
        where TNotification : EventNotification<TEventData>
    {
        protected abstract TResult ProcessEventNotifications(TNotification notification, Window parentWindow);

        /// <summary>
        /// Public setter lets XAML or code assign the factory; nothing here checks it for null.
        /// </summary>
        public IAppointmentWindowFactoryService AppointmentWindowFactoryService { get; set; }
    }
}
