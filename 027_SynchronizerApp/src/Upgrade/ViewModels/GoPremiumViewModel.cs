/*
 * View model of the Go Premium dialog. It takes the user and the origin of the click from the
 * dialog parameters and logs a monetization view. Both commands log how long the dialog has been
 * open. Only UpgradeNow asks the dialog to close, passing a positive GoPremiumDialogResult;
 * ExplicitClose only records analytics.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Cloud;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using Prism.Commands;
using Synchronizer.Drive;
using SynchronizerApp.Dialogs.DialogParameters;
using SynchronizerApp.Dialogs.DialogResults;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace SynchronizerApp.Upgrade.ViewModels
{
    public class GoPremiumViewModel : DialogAware
    {
        private readonly IAnalytics analytics;
        private readonly QuareFen.Core.Contracts.Interfaces.ILogger logger;
        private readonly IWebUrlBuilder urlBuilder;

        private readonly ITrialAvailability trialAvailability;

        /// <summary>
        /// Set once in the constructor, so durations are measured from creation of the view model,
        /// not from OnDialogOpened.
        /// </summary>
        private DateTime timeOfCreationUtc;
        private MSUser msUser;
        private string clickedBy;

        public GoPremiumViewModel(
            IWebUrlBuilder urlBuilder,
            IAnalytics analytics,
            ITrialAvailability trialAvailability,
            QuareFen.Core.Contracts.Interfaces.ILogger logger)
        {
            Features = new GeneralPremiumFeatures().GetFeatures();
            // Only analytics is null-checked; the other dependencies are stored as given.
            this.analytics = analytics ?? throw new ArgumentNullException(nameof(analytics));
            this.logger = logger;
            this.urlBuilder = urlBuilder;
            timeOfCreationUtc = DateTime.UtcNow;
            this.trialAvailability = trialAvailability;

            UpgradeNowCommand = new DelegateCommand(UpgradeNow);
            ExplicitCloseCommand = new DelegateCommand(ExplicitClose);
        }

        public IEnumerable<FeatureViewModel> Features { get; }
        public ICommand UpgradeNowCommand { get; }
        public ICommand ExplicitCloseCommand { get; }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            // Any other parameter type leaves msUser and clickedBy null and tracks no view event;
            // UpgradeNow then passes that null clickedBy to analytics.
            if (parameters is GoPremiumDialogParameters goPremiumDialogParameters)
            {
                msUser = goPremiumDialogParameters.User;
                clickedBy = goPremiumDialogParameters.ClickedBy;

                analytics.TrackAllMonetizationDialogView("Go Premium.{0}", clickedBy, trialAvailability.IsTrialAvailable);
            }
        }

        private void ExplicitClose()
        {
            TimeSpan durationInWindow = timeOfCreationUtc.SinceUtcNow();
            analytics.TrackGoPremiumDialogExplicitClose(durationInWindow);
        }

        private void UpgradeNow()
        {
            TimeSpan durationInWindow = timeOfCreationUtc.SinceUtcNow();
            analytics.TrackAllMonetizationDialogButtonClick("Go Premium.{0}", clickedBy, durationInWindow, trialAvailability.IsTrialAvailable);

            // The true flag and the dialog name are what the opener receives through
            // RaiseRequestClose.
            GoPremiumDialogResult result = new GoPremiumDialogResult(true, "GoPremiumDialog");
            RaiseRequestClose(result);
        }
    }
}
