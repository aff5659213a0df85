/*
 * Extends the multiple-plans dialog view model with a sign-in path. It reads a sign-in flag from
 * the opening parameters and offers a command that closes this dialog and then asks the dialogs
 * service for the login dialog.
 */
namespace MiraLor.Controls.Dialogs.MultiplePlans
{
    public class OnboardingMultiplePlansDialogViewModel : MultiplePlansDialogViewModel
    {
        private readonly MiraLor.DialogServices.IDialogsService dialogsService;

        public OnboardingMultiplePlansDialogViewModel(
            MiraLor.BrivoVia.Upgrade.IUpgrader upgrader,
            MiraLor.Utils.Analytics.IGA4Analytics ga4Analytics,
            MiraLor.WebServices.ITrialConsumptionService trialConsumptionService,
            MiraLor.BrivoVia.IBrivoViaService brivoViaService,
            MiraLor.DialogServices.IDialogsService dialogsService)
            : base(
                upgrader,
                ga4Analytics,
                trialConsumptionService,
                brivoViaService)
        {
            SignInCommand = new Prism.Commands.DelegateCommand(SignIn);

            this.dialogsService = dialogsService;
        }

        /// <summary>
        /// Set only when the opening parameters are OfficeSuiteMultiplePlansDialogParameters;
        /// otherwise it keeps its default of false.
        /// </summary>
        public bool SignInToEdit { get; private set; }

        public System.Windows.Input.ICommand SignInCommand { get; private set; }

        public override void OnDialogOpened(QuareFen.Framework.Wpf.DialogService.IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);

            if (parameters is DialogServices.Parameters.OfficeSuiteMultiplePlansDialogParameters dialogParameters)
            {
                SignInToEdit = dialogParameters.SignInToEdit;
            }
        }

        private void SignIn()
        {
            // The dialog is closed before the login dialog is requested. The clickedBy value,
            // inherited from the base view model, is passed on with two fixed string keys for the
            // login dialog's text.
            RaiseRequestClose(null);

            var loginDialogParameters = new MiraLor.DialogServices.Parameters.LoginDialogParameters(clickedBy, "SignInButtonText", "LoginDialogBasicEditingDescription");
            dialogsService.ShowLoginDialog(loginDialogParameters);
        }
    }
}
