/*
 * Shared base for the Store Go Premium wizard steps. It stores the upgrader, analytics and flow
 * data for subclasses, loads the feature list, records its creation time and reports the hint as
 * shown as soon as it is built. It wires an upgrade command, gated by IsBusy, to the abstract
 * Upgrade that subclasses supply. It also wires an activate command that ends the wizard before
 * handing off to the key-activation callback.
 */
using QuareFen;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Localization;
using MiraLor.Utils.Analytics;
using MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt;
using System;
using System.Collections.Generic;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.GoPremium;
using MiraLor.Utils;
using Prism.Commands;
using System.Windows.Input;

namespace MiraLor.WindowsStore.GoPremiumUWP
{
    public abstract class MicrosoftStoreGoPremiumViewModelBase : WizardStepViewModel
    {
        /// <summary>
        /// Captured in the constructor and read by subclasses to time how long the step was open
        /// before a click.
        /// </summary>
        protected readonly DateTime timeOfCreationUtc;
        protected readonly UwpUpgrader upgrader;
        protected readonly string dialogTypeFormat;
        protected readonly string feature;
        protected readonly bool isTrialAvailable;
        protected readonly IGA4Analytics ga4Analytics;
        protected GA4UserFlowData userFlowData;

        private readonly Action<string> activateWithKeyCallback;

        private DelegateCommand upgradeNowCommand;
        private DelegateCommand activateCommand;

        public IEnumerable<FeatureViewModel> Features { get; }

        /// <summary>
        /// Every change of busy state re-queries the upgrade command's CanExecute; the activate
        /// command has no condition and is unaffected.
        /// </summary>
        public override bool IsBusy
        {
            get { return base.IsBusy; }

            protected set
            {
                base.IsBusy = value;
                upgradeNowCommand.RaiseCanExecuteChanged();
            }
        }

        public ICommand UpgradeNowCommand => upgradeNowCommand;
        public ICommand ActivateCommand => activateCommand;

        protected abstract string ClickedBy { get; }

        public MicrosoftStoreGoPremiumViewModelBase(
            IStepTransition stepTransition, string defaultNavigateBackStep,
            UwpUpgrader microsoftStoreUpgrader, IGA4Analytics ga4Analytics,
            IGeneralPremiumFeatures goPremiumFeatures, Action<string> activateWithKeyCallback,
            string dialogTypeFormat, string feature, bool isTrialAvailable, GA4UserFlowData userFlowData) : base(stepTransition, defaultNavigateBackStep)
        {
            this.ga4Analytics = ga4Analytics;
            this.activateWithKeyCallback = activateWithKeyCallback;
            upgrader = microsoftStoreUpgrader;

            Features = goPremiumFeatures.GetFeatures();

            timeOfCreationUtc = DateTime.UtcNow;
            this.dialogTypeFormat = dialogTypeFormat;
            this.feature = feature;
            this.isTrialAvailable = isTrialAvailable;
            this.userFlowData = userFlowData;

            // Shown tracking fires from the constructor, once per created step, before any command
            // exists.
            ga4Analytics.TrackPremiumHintShown(userFlowData, isTrialAvailable);

            InitCommands();
        }

        protected abstract void Upgrade();

        private void InitCommands()
        {
            upgradeNowCommand = new DelegateCommand(Upgrade, CanExecuteUpgradeNow);
            activateCommand = new DelegateCommand(GoToActivate);
        }

        private bool CanExecuteUpgradeNow() => !IsBusy;

        /// <summary>
        /// Finish runs before the callback, so the wizard is already closed when key activation
        /// begins; a null callback is skipped.
        /// </summary>
        private void GoToActivate()
        {
            stepTransition.Finish();
            activateWithKeyCallback?.Invoke(ClickedBy);
        }
    }
}
