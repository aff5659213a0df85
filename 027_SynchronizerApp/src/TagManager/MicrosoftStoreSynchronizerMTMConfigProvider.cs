/*
 * Supplies the store-packaged synchronizer's plans, in-app product ids, analytics, cart links and
 * various URLs by reading tag manager data through base-class helpers. Each value falls back to a
 * default when the tag manager has none. The plan-based members all go through
 * GetSynchronizerConfigurationCore, which rebuilds the configuration from GarnoVia on every call
 * rather than caching it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuareFen.Core.Contracts;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.TagManager.Providers.AppLinks;
using MiraLor.Utils.Analytics;
using OfficeSuite.TagManager.Data.Xml;
using OfficeSuite.TagManager.Synchronizer;
using OfficeSuite.TagManager.AppLinks;
using OfficeSuite.TagManager.GoogleAnalytics;
using OfficeSuite.TagManager.GarnoVia.Types;
using Synchronizer.Apps.Common.TagManager;

namespace SynchronizerApp.TagManager
{
    public class MicrosoftStoreSynchronizerMTMConfigProvider
        : SynchronizerTagManagerConfigProvider,
            IMicrosoftStoreSynchronizerMTMConfigProvider,
            MiraLor.TagManager.Providers.InApps.IFeaturedInApp,
            ISynchronizerAppLinksConfigProvider,
            ICartLinksConfigProvider,
            MiraLor.Controls.Dialogs.PersonalPromo.IPersonalPromoConfigProvider
    {
        public MicrosoftStoreSynchronizerMTMConfigProvider(Func<Owned<ITagManagerProxy>> createGarnoVia, IDispatcher dispatcher) : base(createGarnoVia, dispatcher)
        {
        }

        /// <summary>
        /// Collects product ids in plan order, yearly first and then monthly. Yearly ids are added
        /// unchecked, but monthly ids only when they are not blank. For example, plans (Y1, M1) and
        /// (Y2, "") give [Y1, M1, Y2].
        /// </summary>
        public IEnumerable<string> InApps()
        {
            var inAppIdentifiers = new List<string>();

            var configuration = GetSynchronizerConfigurationCore();

            foreach (var plan in configuration.Plans)
            {
                inAppIdentifiers.Add(plan.YearlyInApp);

                if (!string.IsNullOrWhiteSpace(plan.MonthlyInApp))
                {
                    inAppIdentifiers.Add(plan.MonthlyInApp);
                }
            }

            return inAppIdentifiers;
        }

        public string GetContactSupportUrl()
        {
            return GetContactSupportUrlOrDefault("telrezo");
        }

        /// <summary>
        /// Only the last plan is considered. Its yearly id wins when it is non-empty, otherwise its
        /// monthly id is returned even if that is empty. An empty plan list makes Last throw.
        /// </summary>
        public string GetFeaturedInApp()
        {
            var plan = GetSynchronizerConfigurationCore().Plans.Last();

            if (!string.IsNullOrEmpty(plan.YearlyInApp))
            {
                return plan.YearlyInApp;
            }
            else
            {
                return plan.MonthlyInApp;
            }
        }
        
        public UwpSynchronizerConfiguration GetSynchronizerConfiguration()
        {
            return GetSynchronizerConfigurationCore();
        }

        public GoogleAnalyticsConfiguration GetAnalyticsConfig()
        {
            return GetAnalyticsConfigOrDefault(
                () => new GA4DefaultConfigFactory().GetUwpTelreZoDefaultAnalyticsConfig());
        }

        public InAppCartLinksConfig GetCartLinksConfig()
        {
            return GetCartLinksConfigOrDefault();
        }

        // The carts and the (absent) personal promo, as the side-loaded synchroniser's provider gives them.
        public bool UseWebCart => UseWebCartOrDefault();

        public InAppCartLinksConfig GetInAppCartLinksConfig() => GetCartLinksConfig();

        public WebCartLinksConfig GetWebCartLinksConfig() => GetWebCartLinksConfigOrDefault();

        /// <summary>
        /// Consumable cart links and the personal promo config are fixed defaults, not read from
        /// the tag manager.
        /// </summary>
        public CartLinksConfig GetConsumableCartLinksConfig() => CartLinksConfig.ConsumablesDefault;

        public OfficeSuite.TagManager.PersonalPromo.PersonalPromoConfiguration GetPersonalPromoConfig() => OfficeSuite.TagManager.PersonalPromo.PersonalPromoConfiguration.Default;

        public string GetAccountDashboardUrl()
        {
            return GetAccountDashboardUrlOrDefault();
        }

        public string GetTelreZoPlansUrl()
        {
            return GetTelreZoPlansUrlOrDefault();
        }

        public string GetTelreZoDownloadUrl()
        {
            return GetTelreZoDownloadUrlOrDefault();
        }

        public string GetOfficeSuiteDownloadUrl()
        {
            return GetOfficeSuiteDownloadUrlOrDefault();
        }

        private UwpSynchronizerConfiguration GetSynchronizerConfigurationCore()
        {
            // Without plans from GarnoVia, the whole configuration falls back to the default,
            // including the web-upgrade flag.
            if (TryGetPlans(GarnoVia, out var plans))
            {
                // The return value of this call is not checked; the flag is used as the out
                // parameter leaves it.
                TryGetWebUpgradeAvailable(
                    GarnoVia,
                    out var isWebUpgradeAvailable);

                return new UwpSynchronizerConfiguration(isWebUpgradeAvailable, plans);
            }

            return UwpSynchronizerConfiguration.Default;
        }
    }
}
