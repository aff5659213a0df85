/*
 * First-opening step of the wizard. It exposes the welcome video URL from config, a title naming
 * the old and new products, and a subtitle naming the old one, and it moves to the welcome step on
 * Continue. An app id without a known name pair throws from the constructor.
 */
using System.Windows;
using System.Windows.Input;
using QuareFen.Framework.Wpf;
using QuareFen.Localization.Resources;

namespace MiraLor.Controls.Dialogs.MsiToMsixMigration.WelcomeAnimation
{
    internal class MsixMigrationWelcomeAnimationViewModel : WizardStepViewModel
    {
        public override string Id => nameof(WelcomeAnimation);
        public string Title { get; }
        public string Subtitle { get; }
        public string VideoSource { get; }

        public MsixMigrationWelcomeAnimationViewModel(IStepTransition stepTransition,
            QuareFen.Constants.AppInfo.BrivoViaAppInfo appInfo, string animationUrl) : base(stepTransition)
        {
            var productMigrationInfoProvider = new ProductMigrationInfoProvider();

            VideoSource = animationUrl;

            var names = productMigrationInfoProvider.GetDisplayProductNamePair(appInfo.AppId);
            Title = string.Format(SharedStrings.WelcomeMsiMigrationAnimationDialogTitle, names.oldProduct, names.newProduct);
            Subtitle = string.Format(SharedStrings.WelcomeMsiMigrationAnimationDialogSubTitle, names.oldProduct);
            
            ContinueCommand = new DelegateCommand(Continue);
        }

        public ICommand ContinueCommand { get; }

        private void Continue(object obj)
        {
            // nameof on the constant yields "Welcome", the same as its value, so this matches the
            // id the wizard maps.
            stepTransition.GoToState(nameof(MsiToMsixMigrationWizardSteps.Welcome));
        }
    }
}
