/*
 * Base for Store go-premium wizard steps: the constructor stores its inputs, loads the feature
 * list, records the creation time, reports the hint as shown and builds two commands. Upgrade Now
 * calls the abstract Upgrade that a subclass supplies, and it is disabled while IsBusy is true.
 * Activate ends the step and hands the subclass's ClickedBy value to the activation callback.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using MiraLor.Controls.Dialogs;
using MiraLor.Utils.Analytics;
using Prism.Commands;
using GoPremiumFeatures = MiraLor.Controls.Dialogs.GoPremium.Features;

#pragma warning disable CA1711 // Identifiers should not have incorrect suffix
#pragma warning disable CA1055 // Uri return values should not be strings
#pragma warning disable CA1508
namespace MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt
{
    public abstract class UwpGoPremiumViewModelBase : WizardStepViewModel
    {
        private readonly Action<string> _activateWithKeyCallback;
        protected readonly DateTime timeOfCreationUtc;
        protected readonly UwpUpgrader upgrader;

        private DelegateCommand _upgradeNowCommand;
        protected readonly string dialogTypeFormat;
        protected readonly string feature;
        protected readonly bool isTrialAvailable;
        private DelegateCommand _activateCommand;
        protected readonly IGA4Analytics ga4Analytics;

        protected abstract string ClickedBy { get; }

        public UwpGoPremiumViewModelBase(IStepTransition stepTransition,
                                         string defaultNavigateBackStep,
                                         UwpUpgrader uwpUpgrader,
                                         IGA4Analytics ga4Analytics,
                                         GoPremiumFeatures.IGeneralPremiumFeatures goPremiumFeatures,
                                         Action<string> activateWithKeyCallback,
                                         string dialogTypeFormat,
                                         string feature,
                                         bool isTrialAvailable,
                                         GA4UserFlowData userFlowData)
            : base(stepTransition, defaultNavigateBackStep)
        {
            this.ga4Analytics = ga4Analytics;
            _activateWithKeyCallback = activateWithKeyCallback;

            upgrader = uwpUpgrader;
            Features = goPremiumFeatures.GetFeatures();

            // UTC moment this step was built, kept for subclasses.
            timeOfCreationUtc = DateTime.UtcNow;

            this.dialogTypeFormat = dialogTypeFormat;
            this.feature = feature;
            this.isTrialAvailable = isTrialAvailable;
            this.userFlowData = userFlowData;

            // Reported from the constructor, so each instance built counts as one shown hint,
            // whether or not the user acts on it.
            ga4Analytics.TrackPremiumHintShown(userFlowData, isTrialAvailable);

            // Must come after the fields are set. The IsBusy setter calls _upgradeNowCommand,
            // which stays null until this runs, so setting IsBusy any earlier would throw.
            InitCommands();
        }

        public IEnumerable<GoPremiumFeatures.FeatureViewModel> Features { get; }

        protected abstract void Upgrade();
        protected GA4UserFlowData userFlowData;

        public override bool IsBusy
        {
            get => base.IsBusy;
            protected set
            {
                base.IsBusy = value;
                // Makes bound controls query CanExecuteUpgradeNow again, so Upgrade Now greys out
                // while busy and comes back when the work ends.
                _upgradeNowCommand.RaiseCanExecuteChanged();
            }
        }

        public ICommand UpgradeNowCommand => _upgradeNowCommand;
        public ICommand ActivateCommand => _activateCommand;

        private void InitCommands()
        {
            _upgradeNowCommand = new DelegateCommand(Upgrade, CanExecuteUpgradeNow);
            // No can-execute check is given, so activation stays available even while busy.
            _activateCommand = new DelegateCommand(GoToActivate);
        }

        private bool CanExecuteUpgradeNow()
        {
            return !IsBusy;
        }

        private void GoToActivate()
        {
            // The step is finished before the callback runs; a null callback just skips the
            // hand-off.
            Finish();
            _activateWithKeyCallback?.Invoke(ClickedBy);
        }
    }
}
