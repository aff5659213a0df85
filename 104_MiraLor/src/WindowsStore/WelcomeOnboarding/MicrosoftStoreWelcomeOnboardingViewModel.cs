/*
 * Store variant of the welcome onboarding screen, which hides the sign-in option and sends the
 * multiple-plans action to the Store go-premium dialog. All other behavior comes from the base
 * view model.
 */
namespace MiraLor.WindowsStore.WelcomeOnboarding;

using MiraLor.AppMode;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.Controls.Dialogs.WelcomeOnboarding;
using MiraLor.DialogServices;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.Utils.Analytics;
using MiraLor.WindowsStore.GoPremiumUWP;

public class MicrosoftStoreWelcomeOnboardingViewModel : WelcomeOnboardingViewModelBase
{
    public MicrosoftStoreWelcomeOnboardingViewModel(
        IGA4Analytics ga4Analytics,
        IWelcomeDialogData welcomeDialogData,
        IDialogsService dialogsService,
        IViewModeConfigurationProvider viewModeConfigProvider,
        ITrialAvailability trialAvailability,
        IApplicationMode applicationMode)
        : base(ga4Analytics, welcomeDialogData, dialogsService, viewModeConfigProvider, trialAvailability, applicationMode)
    {
    }

    public override bool ShowSignInOption => false;

    protected override void ShowMultiplePlansDialog()
    {
        // "WelcomeScreen" marks the origin both in the follow-up arguments and in the go-premium
        // parameters, and the dialog opens at its MultiplePlans step.
        var nextStepQueryArgs = new UserFlowArguments(this.userFlowData, "WelcomeScreen");
        var parameters = new MicrosoftStoreGoPremiumParameters("WelcomeScreen", this.userFlowData, "MultiplePlans", nextStepQueryArgs);

        this.dialogsService.ShowUwpGoPremiumDialog(parameters);
    }
}
