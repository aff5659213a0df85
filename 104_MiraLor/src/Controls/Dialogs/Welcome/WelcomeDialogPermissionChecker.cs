using MiraLor.Settings;
using OfficeSuite.Settings;

namespace MiraLor.Controls.Dialogs.Welcome
{
    /// <summary>
    /// The welcome dialog is shown once for all of the suite's programs: its flag is in the shared settings.
    /// </summary>
    public class WelcomeDialogPermissionChecker
    {
        private readonly ISharedSettingsRepository sharedSettingsRepository;

        public WelcomeDialogPermissionChecker(ISharedSettingsRepository sharedSettingsRepository)
        {
            this.sharedSettingsRepository = sharedSettingsRepository;
        }

        public bool ShouldDisplay()
        {
            return !sharedSettingsRepository.Read<IWelcomeDialogSettings>().IsWelcomeDialogDisplayed;
        }

        public void MarkAsDisplayed()
        {
            sharedSettingsRepository.Write((IWelcomeDialogSettings settings) => settings.IsWelcomeDialogDisplayed = true);
        }
    }
}
