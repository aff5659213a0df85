/*
 * Holds the mail shell, calendar shell and alarms view models passed to the constructor, each in a
 * private read-only field; the class exposes no members and nothing in it reads them after
 * construction.
 */
using OfficeSuite.Calendar.Wpf.ViewModels;
using OfficeSuite.Calendar.Wpf.ViewModels.Alarms;
using OfficeSuite.Mail.Wpf.ViewModels;

namespace OfficeSuite.Organizer.App.ViewModels
{
    public class OrganizerShellViewModel
    {
        private readonly MailShellViewModel mailShellViewModel;
        private readonly CalendarShellViewModel calendarShellViewModel;
        private readonly AlarmsViewModel alarmsViewModel;

        public OrganizerShellViewModel(
            MailShellViewModel mailShellViewModel, 
            CalendarShellViewModel calendarShellViewModel, 
            AlarmsViewModel alarmsViewModel)
        {
            this.mailShellViewModel = mailShellViewModel;
            this.calendarShellViewModel = calendarShellViewModel;
            this.alarmsViewModel = alarmsViewModel;
        }
    }
}
