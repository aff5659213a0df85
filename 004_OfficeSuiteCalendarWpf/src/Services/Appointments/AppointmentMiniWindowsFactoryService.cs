/*
 * Opens the calendar's small appointment dialogs as modal windows. Each Show method builds its
 * window around the given view model, sets the window's owner to the parent from SetParentWindow,
 * closes it when the view model raises CloseWindowEvent, and blocks in ShowDialog until it closes.
 * Before opening, the recurrence and people windows also link one of the view model's interaction
 * requests to a message box.
 */
using OfficeSuite.Calendar.Wpf.ServiceInterfaces.Appointments;
using OfficeSuite.Calendar.Wpf.ViewModels.Appointments;
using OfficeSuite.Calendar.Wpf.Windows.Appointments;
using OfficeSuite.Organizer.Wpf.Commands;
using OfficeSuite.Organizer.Wpf.Controls;
using OfficeSuite.Organizer.Wpf.Actions;
using QuareFen.Wpf.InteractionRequest;
using System.Windows;
using MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton;
using MessageBoxResult = QuareFen.Wpf.Dialogs.MessageBoxResult;

namespace OfficeSuite.Calendar.Wpf.Services.Appointments
{
    internal class AppointmentMiniWindowsFactoryService : IAppointmentMiniWindowsFactoryService
    {
        /// <summary>
        /// Owner of every window opened here. It stays null until SetParentWindow runs, so call
        /// that first if the windows should have an owner.
        /// </summary>
        private Window parentWindow;
        
        public void ShowRemindersWindow(AppointmentRemindersViewModel dataContext)
        {
            var window = new RemindersWindow
            {
                DataContext = dataContext,
                Owner = parentWindow
            };
            // The view model's commit or remove command closes the window.
            dataContext.CloseWindowEvent += (sender, args) => window.Close();
            // Blocks until the window closes, either through the view model's close event or by
            // the user.
            window.ShowDialog();
        }

        public void ShowRecurrenceWindow(RecurrenceWindowViewModel dataContext)
        {
            var window = new RecurrenceWindow
            {
                DataContext = dataContext,
                Owner = parentWindow
            };
            // The view model's commit or remove command closes the window.
            dataContext.CloseWindowEvent += (sender, args) => window.Close();
            // This has to be wired before ShowDialog, because ShowDialog does not return until the
            // window has closed.
            ShowMessageBox(window, dataContext.NotificationDialogInteraction, MessageBoxButton.OK);
            window.ShowDialog();
        }

        public void ShowPeopleWindow(AppointmentPeopleViewModel dataContext)
        {
            var window = new PeopleWindow
            {
                DataContext = dataContext,
                Owner = parentWindow
            };
            // The view model's commit or remove command closes the window.
            dataContext.CloseWindowEvent += (sender, args) => window.Close();
            // Yes/No buttons here, while the recurrence window's request gets only OK.
            ShowMessageBox(window, dataContext.ConfirmationSaveWithoutInfomartionInteraction, MessageBoxButton.YesNo);
            window.ShowDialog();
        }

        /// <summary>
        /// The view model's questions and notices show as message boxes over its window.
        /// </summary>
        private static void ShowMessageBox(Window window, InteractionRequest<Notification, MessageBoxResult> request, MessageBoxButton button)
        {
            // The action takes the window as its associated object, and the trigger links it to
            // the request's Raised event.
            var action = new ShowSimpleMessageBoxDialogAction { MessageBoxButton = button };
            action.Attach(window);
            new Microsoft.Xaml.Behaviors.EventTrigger("Raised") { SourceObject = request }.Actions.Add(action);
        }

        /// <summary>
        /// Affects only windows shown after this call.
        /// </summary>
        public void SetParentWindow(Window parentWindow)
        {
            this.parentWindow = parentWindow;
        }
    }
}
