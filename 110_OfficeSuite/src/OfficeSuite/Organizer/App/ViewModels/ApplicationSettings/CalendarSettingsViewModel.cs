/*
 * Calendar settings page that reports the Calendar category name and has nothing to load.
 */
using QuareFen.Presentation.Settings;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.App.ViewModels.ApplicationSettings
{
    public class CalendarSettingsViewModel : SettingsViewModelBase
    {
        public override object Name => SettingsCategory.Calendar;
        public override Task LoadAsync()
        {
            return Task.CompletedTask;
        }
    }
}
