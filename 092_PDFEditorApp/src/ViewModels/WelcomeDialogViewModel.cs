/*
 * Backs a welcome dialog that offers sign-in and a trial or premium purchase. The constructor
 * records the creation time, reads trial availability and a tag manager flag, and reports the hint
 * as shown. The trial command later reports the click together with the time elapsed since
 * creation. Both commands close this dialog before opening the next one.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.DialogServices.Parameters;
using MiraLor.DialogServices;
using MiraLor.TagManager.Providers;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using QuareFen.Windows;
using PDFEditorApp.WindowsStore.GoPremium;
using Prism.Commands;
using System;
using System.Windows.Input;

namespace PDFEditorApp.ViewModels
{
    public class WelcomeDialogViewModel : DialogAware
    {
        private readonly IDialogsService dialogService;
        private readonly IGA4Analytics ga4Analytics;
        private readonly IDeploymentContext deploymentContext;
        private readonly GA4UserFlowData userFlowData;
        private readonly bool isTrialAvailable;

        /// <summary>
        /// Set when the view model is constructed, so the elapsed time reported on a click counts
        /// from construction, not from when the dialog appears.
        /// </summary>
        private readonly DateTime timeOfCreationUtc = DateTime.UtcNow;

        public WelcomeDialogViewModel(
            IDialogsService dialogService,
            IGA4Analytics ga4Analytics,
            ITrialAvailability trialAvailability,
            IDeploymentContext deploymentContext,
            ITagManagerBoolProvider tagManagerBoolProvider)
        {
            this.dialogService = dialogService;
            this.ga4Analytics = ga4Analytics;
            this.deploymentContext = deploymentContext;

            userFlowData = new GA4UserFlowData("Welcome screen 2023", TriggeredBySource.UserAction);

            isTrialAvailable = trialAvailability.IsTrialAvailable;
            SignInCommand = new DelegateCommand(SignIn);
            StartTrialCommand = new DelegateCommand(StartTrial);

            // Closing is disabled only when the flag reads true; a result left false allows
            // closing.
            tagManagerBoolProvider.TryGetBool("disableWelcomeDialogClose", out var result);
            CanClose = !result;

            ga4Analytics.TrackPremiumHintShown(userFlowData, isTrialAvailable);
        }

        public bool CanClose { get; }

        public ICommand SignInCommand { get; }

        private void SignIn()
        {
            RaiseRequestClose(null);
            dialogService.ShowUpdatedLoginDialog(new LoginDialogParameters(
                "Welcome screen 2023",
                "CreateAccount",
                "CreateAnAccountButtonText",
                null
            ));
        }

        public ICommand StartTrialCommand { get; }

        private void StartTrial()
        {
            RaiseRequestClose(null);
            // The click is reported with the same flow data and trial flag that were used when the
            // hint was reported as shown.
            ga4Analytics.TrackPremiumHintClicked(userFlowData, isTrialAvailable, timeOfCreationUtc.SinceUtcNow());

            // Store deployments get the UWP premium dialog; every other deployment type gets the
            // multiple-plans dialog.
            if (deploymentContext.DeploymentType.IsMicrosoftStore())
            {
                dialogService.ShowUwpGoPremiumDialog(new UwpPdfExtraGoPremiumParameters("WelcomeDialog", userFlowData));
            }
            else
            {
                dialogService.ShowWpfMultiplePlansDialog("WelcomeDialog", userFlowData);
            }
        }
    }
}
