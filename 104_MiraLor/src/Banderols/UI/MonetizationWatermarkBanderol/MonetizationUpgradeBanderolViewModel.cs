/*
 * Watermark banner whose button opens the premium offers through the upgrader. A null upgrader
 * fails construction.
 */
using QuareFen.Localization.Resources;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils.Analytics;
using Prism.Commands;
using System;
using System.Windows.Input;

namespace MiraLor.Banderols.UI.MonetizationWatermarkBanderol
{
    public class MonetizationUpgradeBanderolViewModel : MonetizationWatermarkBanderolViewModelBase
    {
        /// <summary>
        /// Serves both as the triggered-by value passed to the upgrader and as the automation ID
        /// prefix.
        /// </summary>
        private const string TriggeredBy = "MonetizationUpgradeBanderol";

        private readonly IUpgrader upgrader;

        public MonetizationUpgradeBanderolViewModel(IUpgrader upgrader)
        {
            this.upgrader = upgrader ?? throw new ArgumentNullException(nameof(upgrader));

            ActionCommand = new DelegateCommand(Upgrade);
        }

        public override string Text => SharedStrings.SaveWatermarkUpgradeBanderolText;

        public override string ActionText => SharedStrings.UpgradeButton;

        public override ICommand ActionCommand { get; }

        protected override string AutomationIdPrefix => TriggeredBy;

        /// <summary>
        /// Builds fresh flow data for each click and passes false as the first argument to
        /// ShowPremiumOffers.
        /// </summary>
        private void Upgrade()
        {
            var userFlowData = new GA4UserFlowData("Multiple plans", TriggeredBySource.Premium_Offers_Button);
            upgrader.ShowPremiumOffers(false, TriggeredBy, userFlowData);
        }
    }
}
