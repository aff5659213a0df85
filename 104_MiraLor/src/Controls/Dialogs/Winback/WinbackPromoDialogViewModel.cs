/*
 * View model for the winback promo dialog, derived from AutoCloseOnPremiumViewModel. On opening it
 * takes analytics flow data from the dialog parameters, tags it with its screen name and tracks
 * the first premium step. Renew tracks the click with the elapsed time, requests close and then
 * opens premium offers. A fixed list of three benefit strings is exposed for display.
 */
using Prism.Commands;
using MiraLor.Utils.Analytics;
using MiraLor.DialogServices;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Dialogs.ViewModels;
using System;
using System.Windows.Input;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Localization.Resources;
using MiraLor.AppMode;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.DialogServices.Parameters;
using MiraLor.Utils;
using System.Collections.Generic;

namespace MiraLor.Controls.Dialogs.Winback
{
    internal class WinbackPromoDialogViewModel : AutoCloseOnPremiumViewModel
    {
        private const string ScreenName = "WinbackPromoDialog";
        
        private readonly IUpgrader upgrader;
        private readonly IGA4Analytics analytics;
        private readonly ITrialAvailability trialAvailability;
        private GA4UserFlowData userFlowData;
        private DateTime timeOfCreationUtc;

        public WinbackPromoDialogViewModel(
            IUpgrader upgrader,
            IGA4Analytics analytics,
            ITrialAvailability trialAvailability,
            IApplicationMode applicationMode) : base(applicationMode)
        {
            this.upgrader = upgrader ?? throw new ArgumentNullException(nameof(upgrader));
            this.analytics = analytics;
            this.trialAvailability = trialAvailability;
            // Taken at construction, not at dialog open, so the reported click delay includes any
            // time before the dialog opened.
            timeOfCreationUtc = DateTime.UtcNow;
            
            RenewCommand = new DelegateCommand(Renew);
            
            PremiumBenefits = new[]
            {
                SharedStrings.WinBackDialogPremiumBenefit1,
                SharedStrings.PrintAndExportToPdfsFeature,
                SharedStrings.InsertPicturesShapesTablesFeature
            } ;
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);
            // Only UserFlowDataParameters supply flow data; other parameter types leave
            // userFlowData unset and skip the shown tracking.
            if (parameters is UserFlowDataParameters userFlowDataParameters)
            {
                userFlowData = userFlowDataParameters.UserFlowData;
                userFlowData.TryAddScreenName(ScreenName);
                analytics.TrackPremiumShownStep1(userFlowData, ScreenName, trialAvailability.IsTrialAvailable);
            }
        }

        public IEnumerable<string> PremiumBenefits { get; private set; }
        public ICommand RenewCommand { get; }
        
        private void Renew()
        {
            // The click is tracked first, then close is requested, and only afterwards are premium
            // offers opened.
            analytics.TrackPremiumClicked(
                userFlowData,
                ScreenName,
                trialAvailability.IsTrialAvailable,
                timeOfCreationUtc.SinceUtcNow());
            RaiseRequestClose(null);
            upgrader.ShowPremiumOffers(false, "winback promo dialog", userFlowData);
        }
    }
}
