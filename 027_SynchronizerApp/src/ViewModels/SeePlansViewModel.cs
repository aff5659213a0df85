/*
 * Backs the "see plans" dialog shown after setup and reports it to analytics. Opening the dialog
 * creates the user-flow data and tracks that the premium hint was shown, together with whether a
 * trial is available. Upgrade tracks the click, using that same flow data and the time since
 * construction. It then closes the dialog with a positive SeePlansDialogResult.
 */
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using QuareFen.Framework.Wpf.DialogService;
using Prism.Commands;
using SynchronizerApp.Dialogs.DialogResults;
using System;
using System.Windows.Input;

#nullable enable

namespace SynchronizerApp.ViewModels
{
    public class SeePlansViewModel : DialogAware
    {
        private readonly ITrialAvailability trialAvailability;
        private readonly IGA4Analytics ga4Analytics;
        private GA4UserFlowData? userFlowData;
        /// <summary>
        /// Captured in the constructor, so the elapsed time reported on click counts from creation,
        /// not from when the dialog opened.
        /// </summary>
        private readonly DateTime timeOfCreationUtc;

        public SeePlansViewModel(ITrialAvailability trialAvailability, IGA4Analytics ga4Analytics)
        {
            // The string command parameter from the view becomes clickedBy in the dialog result.
            UpgradeCommand = new DelegateCommand<string>(Upgrade);
            this.trialAvailability = trialAvailability;
            this.ga4Analytics = ga4Analytics;
            this.timeOfCreationUtc = DateTime.UtcNow;
        }

        public ICommand UpgradeCommand { get; }

        public override void OnDialogOpened(IDialogParameters? parameters)
        {
            base.OnDialogOpened(parameters);

            // Upgrade relies on this assignment, so OnDialogOpened must run before the command
            // fires.
            userFlowData = new GA4UserFlowData("setup success: see plans", TriggeredBySource.auto);

            ga4Analytics.TrackPremiumHintShown(userFlowData, trialAvailability.IsTrialAvailable);
        }

        private void Upgrade(string clickedBy)
        {
            TimeSpan elapsedSinceCreation = timeOfCreationUtc.SinceUtcNow();
            ga4Analytics.TrackPremiumHintClicked(userFlowData!, isTrialAvailable: trialAvailability.IsTrialAvailable, elapsedSinceCreation);
            var result = new SeePlansDialogResult(true, clickedBy, userFlowData);

            RaiseRequestClose(result);
        }
    }
}
