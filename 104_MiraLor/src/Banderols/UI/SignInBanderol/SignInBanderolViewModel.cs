/*
 * Banner prompting the user to sign in, choosing its description by a constructor flag. Creating
 * it reports the banner as shown; pressing its button reports the click and then opens the login
 * dialog through the dialog service.
 */
using QuareFen.Localization.Resources;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.Utils.Analytics;
using Prism.Commands;
using System.Windows.Input;

namespace MiraLor.Banderols.UI.SignInBanderol
{
    public class SignInBanderolViewModel : BanderolViewModel
    {
        readonly IDialogsService dialogsService;
        readonly IGA4Analytics analytics;

        public SignInBanderolViewModel(IDialogsService dialogsService, IGA4Analytics analytics, bool isSignInToEditImprovementsEnabled = false) : base()
        {
            SignInCommand = new DelegateCommand(SignIn);
            this.dialogsService = dialogsService;
            this.analytics = analytics;
            Description =
                isSignInToEditImprovementsEnabled ?
                SharedStrings.SignInToEditDocumentBanderolDescription :
                SharedStrings.SignInBanderolDescription;

            // Tracked on construction, so each new instance counts as one showing.
            analytics.TrackSignInBanderolShown();
        }

        public ICommand SignInCommand { get; }

        public string Description { get; }

        void SignIn()
        {
            analytics.TrackSignInBanderolClicked();
            // Identifies this banderol as the dialog's source and supplies the sign-in button text
            // and basic-editing description.
            var loginDialogParameters = new LoginDialogParameters("SignInBanderol", SharedStrings.SignInButtonText, SharedStrings.LoginDialogBasicEditingDescription);
            dialogsService.ShowLoginDialog(loginDialogParameters);
        }
    }
}
