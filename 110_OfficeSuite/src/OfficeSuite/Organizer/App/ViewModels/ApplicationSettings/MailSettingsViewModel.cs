using QuareFen.Presentation.Settings;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.App.ViewModels.ApplicationSettings
{
    /// <summary>
    /// Mail category with nothing to load.
    /// </summary>
    public class MailSettingsViewModel : SettingsViewModelBase
    {
        public override object Name => SettingsCategory.Mail;

        public override Task LoadAsync()
        {
            return Task.CompletedTask;
        }
    }
}
