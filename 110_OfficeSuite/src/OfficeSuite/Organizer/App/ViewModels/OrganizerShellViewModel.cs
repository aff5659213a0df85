/*
 * Takes the mail shell, calendar shell and alarms view models through its constructor and keeps
 * them in private fields. Building this class therefore requires all three to be supplied
 * together.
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

        public OrganizerShellViewModel(MailShellViewModel mailShellViewModel, CalendarShellViewModel calendarShellViewModel, AlarmsViewModel alarmsViewModel)
        {
            this.mailShellViewModel = mailShellViewModel;
            this.calendarShellViewModel = calendarShellViewModel;
            this.alarmsViewModel = alarmsViewModel;
        }
    }
}
