/*
 * View model for the WPF welcome onboarding dialog, extending a shared base with sign-in and
 * plan-selection behaviour. The web paywall flag from configuration decides both whether sign-in
 * is offered and whether choosing plans opens the web paywall or the in-app onboarding plans
 * dialog. Sign-in requests that this dialog close and then opens the login dialog. The paywall,
 * plans and login paths all pass the same clicked-by source label.
 */
using Prism.Commands;
using MiraLor.Utils.Analytics;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.TagManager.Providers.ViewMode;
using OfficeSuite.TagManager.ViewMode;
using System.Windows.Input;
using QuareFen.Localization.Resources;
using MiraLor.AppMode;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.TagManager.Providers.AppLinks;
using MiraLor.BrivoVia.Upgrade;

namespace MiraLor.Controls.Dialogs.WelcomeOnboarding
{
    public class WpfWelcomeOnboardingViewModel : WelcomeOnboardingViewModelBase
    {
        private readonly IOnboardingConfigurationProvider onboardingConfigProvider;
        private readonly IWebPaywallConfigProvider webPaywallConfigProvider;
        private readonly IWebPaywallService webPaywallService;
        /// <summary>
        /// Source label handed to the web paywall, the plans dialog and the login dialog as the
        /// clicked-by value.
        /// </summary>
        private readonly string clickedBy = "WelcomeScreen";
        
        public WpfWelcomeOnboardingViewModel(
            IGA4Analytics ga4Analytics, 
            IWelcomeDialogData welcomeDialogData,
            IDialogsService dialogsService,
            IViewModeConfigurationProvider viewModeConfigProvider, 
            ITrialAvailability trialAvailability,
            IApplicationModeViewModel applicationMode,
            IApplicationMode applicationModeService,
            IOnboardingConfigurationProvider onboardingConfigProvider,
            IWebPaywallConfigProvider webPaywallConfigProvider,
            IWebPaywallService webPaywallService) 
          : base(
              ga4Analytics,
              welcomeDialogData,
              dialogsService, 
              viewModeConfigProvider,
              trialAvailability,
              applicationModeService) 
        {
            ApplicationMode = applicationMode;
            this.onboardingConfigProvider = onboardingConfigProvider;
            this.webPaywallConfigProvider = webPaywallConfigProvider;
            this.webPaywallService = webPaywallService;
            SignInCommand = new DelegateCommand(SignIn);
        }
        
        public ICommand SignInCommand { get; private set; }

        /// <summary>
        /// Re-reads the paywall configuration on every access, so it follows the current
        /// configuration rather than a value captured at construction.
        /// </summary>
        public override bool ShowSignInOption => webPaywallConfigProvider.GetWebPaywallConfig().UseWebPaywall;

        public IApplicationModeViewModel ApplicationMode { get; }

        protected override void ShowMultiplePlansDialog()
        {
            try
            {
                // The configuration is fetched again for the Open call, so the flag check and the
                // config passed to the paywall come from separate reads.
                if (webPaywallConfigProvider.GetWebPaywallConfig().UseWebPaywall)
                {
                    webPaywallService.Open(clickedBy, userFlowData, webPaywallConfigProvider.GetWebPaywallConfig());
                }
                else
                {
                    // In-app path: whether the plans dialog can be closed and whether it shows the
                    // paywall activation option both come from the onboarding configuration.
                    IOnboardingConfiguration onboardingConfig = onboardingConfigProvider.GetOnboardingConfig();
                    dialogsService.ShowWpfOnboardingPlansDialog(
                        clickedBy,
                        SignInToEdit,
                        onboardingConfig.IsDialogClosable,
                        onboardingConfig.ShowPaywallActivate,
                        userFlowData);
                }
            }
            catch
            {
                // Any exception from either path, including the configuration reads, ends in a
                // generic error dialog instead of propagating.
                dialogsService.ShowGenericError();
            }
        }

        private void SignIn()
        {
            // Close is requested first; the login dialog is shown only afterwards.
            RaiseRequestClose(null);
            var loginParameters = new LoginDialogParameters(
                clickedBy,
                SharedStrings.SignInButtonText,
                SharedStrings.LoginDialogFreeFeaturesDescription);
            dialogsService.ShowLoginDialog(loginParameters);
        }
    }
}
