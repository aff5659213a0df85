/*
 * Welcome step of the migration wizard. It shows a subtitle built from the old and new product
 * names of the running app, counts each visit in shared settings, and moves to the cleanup step
 * when Continue runs. That visit count decides, on later openings, whether the wizard still starts
 * here or skips to cleanup.
 */
using System.Windows;
using System.Windows.Input;
using QuareFen.Constants.AppInfo;
using QuareFen.Framework.Wpf;
using QuareFen.Localization.Resources;
using MiraLor.Settings;
using OfficeSuite.Settings;

namespace MiraLor.Controls.Dialogs.MsiToMsixMigration.Welcome
{
    internal class MsixMigrationWelcomeViewModel : WizardStepViewModel
    {
        private readonly ISharedSettingsRepository sharedSettingsRepository;

        public override string Id => nameof(Welcome);
        /// <summary>
        /// The constructor replaces this initial value with the formatted subtitle.
        /// </summary>
        public string SubTitle { get; } = SharedStrings.WelcomeMsiMigrationDialogTitle;

        public MsixMigrationWelcomeViewModel(IStepTransition stepTransition, BrivoViaAppInfo appInfo, ISharedSettingsRepository sharedSettingsRepository) : base(stepTransition)
        {
            ContinueCommand = new DelegateCommand(Continue);
            
            var productMigrationInfoProvider = new ProductMigrationInfoProvider();

            var names = productMigrationInfoProvider.GetDisplayProductNamePair(appInfo.AppId);
            SubTitle = string.Format(SharedStrings.WelcomeMsiMigrationDialogSubTitle, names.oldProduct, names.newProduct);
            this.sharedSettingsRepository = sharedSettingsRepository;
        }

        public ICommand ContinueCommand { get; }

        /// <summary>
        /// Runs on every navigation to this step, including arrival from the animation step, so the
        /// first opening can already count as one welcome view.
        /// </summary>
        public override void OnNavigatedTo(string navigateFrom)
        {
            sharedSettingsRepository.ReadWriteAtomic((IMsiCleanupDialogSettings appSettings) =>
            {
                appSettings.WelcomeStepDisplayCount++;
            });
        }

        private void Continue(object obj)
        {
            stepTransition.GoToState(MsiToMsixMigrationWizardSteps.Cleanup);
        }
    }
}
