/*
 * Supplies the WPF build's in-app ids, keyed by plan, along with the discount code and the upgrade
 * in-app. All values are read fresh from the configuration on each call. The provider's Changed
 * event is re-raised as this object's own event, with this object as sender.
 */
using JetBrains.Annotations;
using MiraLor.TagManager.Providers.InApps;
using PDFEditorApp.TagManager.Configurations;
using System.Collections.Generic;
using System;

namespace PDFEditorApp.InApps
{
    [UsedImplicitly]
    public class WpfPdfExtraInAppsProvider : IWpfPdfExtraMultiInAppsProvider
    {
        private readonly IInAppsConfigProvider inAppsConfigProvider;

        public event EventHandler Changed;
        public WpfPdfExtraInAppsProvider(IInAppsConfigProvider inAppsConfigProvider)
        {
            this.inAppsConfigProvider = inAppsConfigProvider;
            inAppsConfigProvider.Changed += (_, _) => Changed?.Invoke(this, EventArgs.Empty);
        }

        private InAppsConfiguration GetInAppsConfig() => inAppsConfigProvider.GetInAppsConfig();

        public string GetDiscountCode() => GetInAppsConfig().DiscountCode;

        public IDictionary<string, string> GetInApps()
        {
            var inAppsConfig = GetInAppsConfig();

            // Five fixed keys map to configured ids. InApps() returns these values, and
            // subscription upgrades use a separately configured ultimate id.
            return new Dictionary<string, string>
            {
                { "oneoff", inAppsConfig.InAppOneOff },
                { "yearly", inAppsConfig.InAppPremium},
                { "ultimatePersonal", inAppsConfig.InAppUltimate },
                { "premiumTwoYears", inAppsConfig.InAppPremiumTwoYears},
                { "premiumThreeYears", inAppsConfig.InAppPremiumThreeYears},
            };
        }

        public IEnumerable<string> InApps() => GetInApps().Values;

        public string GetFeaturedInApp() => GetInAppsConfig().InAppUltimate;

        public string InAppForSubscriptionUpgrade => GetInAppsConfig().InAppUltimateForSubscriptionUpgrade;
    }
}
