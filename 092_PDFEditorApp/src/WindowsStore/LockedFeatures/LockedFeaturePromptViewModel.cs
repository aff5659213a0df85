/*
 * View model for the prompt shown when a user reaches a locked feature. Constructing it records a
 * premium-hint-shown event. The upgrade command closes the prompt, records a click with the time
 * since construction, and opens the Store go-premium dialog for that feature. The continue command
 * closes the prompt and sets IsContinued.
 */
using System;
using System.Windows.Input;
using MiraLor;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.DialogServices;
using MiraLor.LockedFeatures;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using Prism.Commands;
using DelegateCommand = Prism.Commands.DelegateCommand;
using Prism.Mvvm;
using PDFEditorApp.Dialogs;
using PDFEditorApp.WindowsStore.GoPremium;

namespace PDFEditorApp.WindowsStore.LockedFeatures
{
    public class LockedFeaturePromptViewModel : BindableBase, IContinuable
    {
        private readonly bool isTrialAvailable;
        private readonly IGA4Analytics ga4Analytics;
        private readonly GA4UserFlowData userFlowData;
        private bool performClose;
        /// <summary>
        /// Captured at construction; UpgradeNow reports the time from here to the click.
        /// </summary>
        private readonly DateTime timeOfCreationUtc = DateTime.UtcNow;

        public LockedFeaturePromptViewModel(LockedFeatureViewModel lockedFeature, IGA4Analytics ga4Analytics, ITrialAvailability trialAvailability)
        {
            LockedFeature = lockedFeature;
            isTrialAvailable = trialAvailability.IsTrialAvailable;

            this.ga4Analytics = ga4Analytics;
            // The source is fixed to ContextMenu, and the shown and clicked events share this flow
            // data.
            userFlowData = new GA4UserFlowData(LockedFeature.FeatureId, TriggeredBySource.ContextMenu);
            ga4Analytics.TrackPremiumHintShown(userFlowData, isTrialAvailable);
        }

        public bool PerformClose
        {
            get => performClose;
            private set => SetProperty(ref performClose, value);
        }

        public LockedFeatureViewModel LockedFeature { get; }

        /// <summary>
        /// A new command object is built on every read of this property.
        /// </summary>
        public ICommand UpgradeNowCommand => new DelegateCommand(UpgradeNow);

        public ICommand ContinueCommand => new DelegateCommand(() =>
        {
            // IsContinued is set before PerformClose, so anything reacting to the close already
            // sees it. The upgrade path leaves it false.
            IsContinued = true;
            PerformClose = true;
        });

        public bool IsContinued { get; private set; }

        /// <summary>
        /// Already completed, so no upgrade work can be awaited through it.
        /// </summary>
        public Task UpgradeFlow => Task.CompletedTask;

        private void UpgradeNow()
        {
            PerformClose = true;
            ga4Analytics.TrackPremiumHintClicked(userFlowData, isTrialAvailable, timeOfCreationUtc.SinceUtcNow());
            new PdfEditorDialogService().ShowUwpGoPremiumDialog(new UwpPdfExtraGoPremiumParameters(LockedFeature.FeatureId, userFlowData));
        }
    }
}
