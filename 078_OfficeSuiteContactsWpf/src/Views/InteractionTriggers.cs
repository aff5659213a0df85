using System;
using System.Linq;
using System.Windows;
using CommonServiceLocator;
using TriggerAction = Microsoft.Xaml.Behaviors.TriggerAction;

namespace OfficeSuite.Contacts.Wpf.Views;

/// <summary>
/// Hands the interaction requests of a view's view model (confirmations, a new meeting) to the actions that answer them,
/// through an EventTrigger on each request; the triggers follow the view's DataContext.
/// </summary>
internal static class InteractionTriggers
{
    public static void Follow<TViewModel>(FrameworkElement view, params (Func<TViewModel, object> Request, TriggerAction Action)[] requests)
    {
        var triggers = requests.Select(r =>
        {
            r.Action.Attach(view);
            var trigger = new Microsoft.Xaml.Behaviors.EventTrigger("Raised");
            trigger.Actions.Add(r.Action);
            return trigger;
        }).ToList();

        void OnDataContext()
        {
            for (int i = 0; i < triggers.Count; i++)
            {
                triggers[i].SourceObject = view.DataContext is TViewModel viewModel ? requests[i].Request(viewModel) : null;
            }
        }

        view.DataContextChanged += (sender, e) => OnDataContext();
        OnDataContext();
    }

    /// <summary>
    /// The calendar's action that opens the event creator window for a new-meeting request.
    /// </summary>
    public static TriggerAction CreateEventAction() => new OfficeSuite.Calendar.Wpf.Actions.CreateEventAction
    {
        Logger = ServiceLocator.Current.GetInstance<OfficeSuite.Framework.ILogger>(),
        AppointmentWindowFactoryService = ServiceLocator.Current.GetInstance<OfficeSuite.Calendar.Wpf.ServiceInterfaces.Appointments.IAppointmentWindowFactoryService>()
    };
}
