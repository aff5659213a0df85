/*
 * Contract for opening the reminders, recurrence and people windows, each given its view model as
 * data context, and for setting their parent Window.
 */
using OfficeSuite.Calendar.Wpf.ViewModels.Appointments;
using System.Windows;

namespace OfficeSuite.Calendar.Wpf.ServiceInterfaces.Appointments
{
    public interface IAppointmentMiniWindowsFactoryService
    {
        void ShowRemindersWindow(AppointmentRemindersViewModel dataContext);
        void ShowRecurrenceWindow(RecurrenceWindowViewModel dataContext);
        void ShowPeopleWindow(AppointmentPeopleViewModel dataContext);

        void SetParentWindow(Window parentWindow);
    }
}
