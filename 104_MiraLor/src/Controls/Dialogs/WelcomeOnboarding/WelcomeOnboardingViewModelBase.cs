/*
 * Base view model for the welcome onboarding dialog. The constructor reads the sign-in-to-edit
 * flag, trial availability and dialog info, and records its creation time. It then reports that
 * the premium hint was shown. ContinueCommand reports the click along with the time elapsed since
 * creation, sets PerformClose, and hands off to the subclass's ShowMultiplePlansDialog.
 */
using System;
using System.Windows.Input;
using QuareFen.Account;
using MiraLor.Controls.Dialogs.Login;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Controls.Dialogs.WelcomeOnboarding;
using MiraLor.DialogServices;
using MiraLor.Dialogs.ViewModels;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using OfficeSuite;
using OfficeSuite.TagManager.ViewMode;
using Prism.Commands;
using MiraLor.AppMode;

namespace MiraLor.Controls.Dialogs.WelcomeOnboarding
{
    public abstract class WelcomeOnboardingViewModelBase : AutoCloseOnPremiumViewModel
    {
        protected readonly IDialogsService dialogsService;
        /// <summary>
        /// Protected and not readonly, so subclasses can replace the flow data that both the shown
        /// and clicked analytics events report.
        /// </summary>
        protected GA4UserFlowData userFlowData;

        private readonly IGA4Analytics ga4Analytics;
        private readonly bool isTrialAvailable;

        /// <summary>
        /// Captured once in the constructor; Continue derives from it how long the dialog was open
        /// before the click.
        /// </summary>
        private DateTime timeOfCreationUtc;
        public abstract bool ShowSignInOption { get; }
        public WelcomeOnboardingViewModelBase(
            IGA4Analytics ga4Analytics,
            IWelcomeDialogData welcomeDialogData,
            IDialogsService dialogsService,
            IViewModeConfigurationProvider viewModeConfigProvider,
            ITrialAvailability trialAvailability,
            IApplicationMode applicationMode) : base(applicationMode)
        {
            this.dialogsService = dialogsService;

            var viewModeConfig = viewModeConfigProvider.GetViewModeConfig();
            SignInToEdit = viewModeConfig.SignInToEdit;

            // Read once here, so later changes in trial availability are not reflected in either
            // analytics event.
            isTrialAvailable = trialAvailability.IsTrialAvailable;
            this.ga4Analytics = ga4Analytics;
            timeOfCreationUtc = DateTime.UtcNow;

            userFlowData = new GA4UserFlowData("Welcome screen", TriggeredBySource.TopBarPremiumButton);
            DialogInfo = welcomeDialogData.DialogInfo;

            ContinueCommand = new DelegateCommand(Continue);

            // Fires from the constructor, so each instance reports one shown event, even if
            // Continue is never invoked.
            ga4Analytics.TrackPremiumHintShown(userFlowData, isTrialAvailable);
        }

        public WelcomeDialogInfo DialogInfo { get; }
        public ICommand ContinueCommand { get; }
        public bool SignInToEdit { get; }
        private void Continue()
        {
            ga4Analytics.TrackPremiumHintClicked(userFlowData, isTrialAvailable, timeOfCreationUtc.SinceUtcNow());

            // Closing is requested before the subclass opens the plans dialog.
            PerformClose = true;
            ShowMultiplePlansDialog();
        }

        protected abstract void ShowMultiplePlansDialog();
    }
}
