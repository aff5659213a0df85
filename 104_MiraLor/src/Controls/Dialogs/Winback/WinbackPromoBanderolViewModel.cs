/*
 * View model for the winback promo banderol: it sets a fixed title, button text and normal
 * severity, and on upgrade opens premium offers. Analytics records a hint shown at construction
 * and a hint clicked on upgrade, together with the time elapsed since construction.
 */
using OfficeSuite.TagManager.WinBack;
using System;
using QuareFen.Localization.Resources;
using MiraLor.Banderols.UI.ExtendLicenseBanderol;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;

namespace MiraLor.Controls.Dialogs.Winback
{
    public class WinbackPromoBanderolViewModel : WinbackBanderolViewModelBase
    {
        private readonly IUpgrader upgrader;
        private readonly bool isTrialAvailable;
        private GA4UserFlowData userFlowData;
        /// <summary>
        /// Construction time in UTC, used to report how long the banderol existed before the click.
        /// </summary>
        private DateTime timeOfCreationUtc;

        public WinbackPromoBanderolViewModel(
            IGA4Analytics analytics, 
            IUpgrader upgrader,
            bool isTrialAvailable) : base(analytics)
        {
            this.upgrader = upgrader ?? throw new ArgumentNullException(nameof(upgrader));
            this.isTrialAvailable = isTrialAvailable;
            userFlowData = new GA4UserFlowData(
                "winback promo banderol",
                TriggeredBySource.not_set);
            timeOfCreationUtc = DateTime.UtcNow;

            BanderolTitle = SharedStrings.WinbackPromoBanderolMessage;
            UpgradeMessage = SharedStrings.SubscriptionExpiredDialogRenewButton;
            Severity = WinBackSeverity.Normal;
            
            // Tracked in the constructor, so every instance created counts as one shown event.
            ga4Analytics.TrackPremiumHintShown(userFlowData, isTrialAvailable);
        }

        protected override void Upgrade()
        {
            // IsBusy is raised around the tracking and offer calls and cleared after them.
            IsBusy = true;
            ga4Analytics.TrackPremiumHintClicked(userFlowData, isTrialAvailable, timeOfCreationUtc.SinceUtcNow());
            upgrader.ShowPremiumOffers(
                false,
                "winback promo banderol",
                userFlowData);
            IsBusy = false;
        }
    }
}
