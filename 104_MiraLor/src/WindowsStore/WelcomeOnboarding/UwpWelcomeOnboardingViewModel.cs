/*
 * Adapts the shared welcome onboarding view model to the Windows Store build: it hides the sign-in
 * option and sends the multiple-plans action to the UWP go-premium dialog.
 */
using MiraLor.AppMode;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.Controls.Dialogs.WelcomeOnboarding;
using MiraLor.DialogServices;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.Utils.Analytics;
using MiraLor.WindowsStore.GoPremiumUWP;

namespace MiraLor.WindowsStore.WelcomeOnboarding
{
    public class UwpWelcomeOnboardingViewModel : WelcomeOnboardingViewModelBase
    {
        public UwpWelcomeOnboardingViewModel(
            IGA4Analytics ga4Analytics,
            IWelcomeDialogData welcomeDialogData,
            IDialogsService dialogsService,
            IViewModeConfigurationProvider viewModeConfigProvider,
            ITrialAvailability trialAvailability,
            IApplicationMode applicationMode)
            : base(ga4Analytics, welcomeDialogData, dialogsService, viewModeConfigProvider, trialAvailability, applicationMode)
        {
        }

        /// <summary>
        /// Fixed to false in this build, whatever the base class would decide.
        /// </summary>
        public override bool ShowSignInOption => false;

        protected override void ShowMultiplePlansDialog()
        {
            // The same "WelcomeScreen" source string goes into both the flow arguments and the
            // dialog parameters, so the dialog and the user-flow data report the same origin.
            UserFlowArguments userFlowArguments = new(userFlowData, "WelcomeScreen");
            // "MultiplePlans" tells the go-premium dialog which layout to show; userFlowData comes
            // from the base class.
            UwpGoPremiumParameters parameters = new("WelcomeScreen", userFlowData, "MultiplePlans", userFlowArguments);
            dialogsService.ShowUwpGoPremiumDialog(parameters);
        }
    }
}
