/*
 * Backs the confirmation shown after a card-free trial starts. The constructor builds the
 * formatted storage figure and three localized help tips. Opening reads the trial length and
 * tracks the trial-started event. One command opens the help center and Skip closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Prism.Commands;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.DialogServices.Parameters;
using MiraLor.Help;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using OfficeSuite.Localization;

namespace MiraLor.Controls.Dialogs.Trial.TrialWithoutCard
{
    public class TrialWithoutCardStartedViewModel : DialogAware
    {
        private const string ScreenName = "TrialNoCC";
        private const long TelreZoStorageInBytes = 50L * 1024L * 1024L * 1024L;
        private readonly HelpCenter helpCenter;
        private readonly IGA4Analytics analytics;

        
        public TrialWithoutCardStartedViewModel(HelpCenter helpCenter, IGA4Analytics analytics)
        {
            // 50 × 1024³ bytes, formatted once here and reused by the bound property and inside
            // the second tip.
            FormatedTelreZoStorage = TelreZoStorageInBytes.ToKBytesString(0);
            HelpCenterTips = new[]
            {
                LocalizersRegistry.Localize("TrialWithNoCardHelpCenterTip1"),
                string.Format(LocalizersRegistry.Localize("TrialWithNoCardHelpCenterTip2"), FormatedTelreZoStorage),
                LocalizersRegistry.Localize("TrialWithNoCardHelpCenterTip3")
            };
            GoToHelpCenterCommand = new DelegateCommand(GoToHelpCenter);
            SkipCommand = new DelegateCommand(Skip);
            
            this.helpCenter = helpCenter;
            this.analytics = analytics;
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            if (parameters is TrialDurationParameters trialDurationParameters)
            {
                TrialPeriod = trialDurationParameters.TrialDays;
                // ScreenName identifies this screen in the event, next to the same fixed label the
                // trial dialog uses for its hint events.
                this.analytics.TrackTrialWithoutCardStarted(trialDurationParameters.UserFlowData, "start trial w/o cc", ScreenName);
            }
        }

        public int TrialPeriod { get; private set; }

        public string FormatedTelreZoStorage { get; }

        public IEnumerable<string> HelpCenterTips { get; }

        public ICommand GoToHelpCenterCommand { get; }

        public ICommand SkipCommand { get; }

        private void Skip()
        {
            RaiseRequestClose(null);
        }

        /// <summary>
        /// Because the method is async void, the catch keeps any exception from opening the help
        /// center from escaping; the dialog stays open either way.
        /// </summary>
        private async void GoToHelpCenter()
        {
            try
            {
                await this.helpCenter.Open();
            }
            catch
            {
                // ignored
            }
        }
    }
}
