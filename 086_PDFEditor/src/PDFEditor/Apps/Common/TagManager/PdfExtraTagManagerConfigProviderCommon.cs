/*
 * Answers the app's configuration queries by reading values from the GarnoVia tag manager proxy
 * held by the TagManagerConfigProvider base, and falls back to built-in defaults when values are
 * missing. Most members delegate to base helpers whose names end in OrDefault. Some branch on
 * whether IsMicrosoftStore() is true, and a few ignore GarnoVia and return a fixed default. The
 * two long-term promo methods only collect raw values and leave the choice of defaults to the
 * configuration constructors.
 */
using System;
using MiraLor.Controls.Dialogs.GoPremium;
using MiraLor.Controls.Dialogs.Trial;
using MiraLor.TagManager.Providers;
using MiraLor.TagManager.Providers.ABTests;
using MiraLor.TagManager.Providers.StartupLogin;
using MiraLor.TagManager.Providers.GoogleAnalytics;
using MiraLor.TagManager.Providers.AppLinks;
using MiraLor.TagManager.Providers.RateUs;
using MiraLor.TagManager.Providers.PurchaseNotification;
using OfficeSuite.TagManager;
using OfficeSuite.TagManager.GarnoVia.Types;
using OfficeSuite.TagManager.GoPremium;
using OfficeSuite.TagManager.StartupLogin;
using OfficeSuite.TagManager.GoogleAnalytics;
using OfficeSuite.TagManager.RateUs;
using OfficeSuite.TagManager.AppLinks;
using OfficeSuite.TagManager.PurchaseNotification;
using OfficeSuite.TagManager.Trial;
using OfficeSuite.Localization;
using PDFEditor.Apps.Common.TagManager.Configurations;
using MiraLor.Utils.Analytics;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.Controls.Dialogs.PersonalPromo;
using QuareFen.Windows;
using IGoPremiumConfigurationProvider = MiraLor.Controls.Dialogs.GoPremium.GoPremiumConfigProvider.IGoPremiumConfigurationProvider;
using ITrialConfigurationProvider = MiraLor.Controls.Dialogs.Trial.TrialConfigProvider.ITrialConfigurationProvider;
using ITrialWithoutCardConfigProvider = MiraLor.Controls.Dialogs.Trial.TrialConfigProvider.ITrialWithoutCardConfigProvider;

namespace PDFEditor.Apps.Common.TagManager
{
    public class PdfExtraTagManagerConfigProviderCommon : TagManagerConfigProvider,
        IABTestGroup,
        IGoPremiumConfigurationProvider,
        ITrialConfigurationProvider,
        ITrialConfig,
        IChangeable,
        ITrialWithoutCardConfigProvider,
        IStartupLoginConfigurationProvider,
        IGoogleAnalyticsConfig,
        IAppLinksConfigProvider,
        IPdfExtraAppLinksConfigProvider,
        IRateUsConfigurationProvider,
        IAdsConfigProvider,
        IPersonalPromoAdmission,
        ILongTermFreeUserPromoConfigProvider,
        ILongTermFreeUserPromoNotificationConfigProvider,
        ICartLinksConfigProvider,
        IAbandonedPurchaseConfigProvider
    {

        /// <summary>
        /// createGarnoVia is called inside the lambda rather than here, so a proxy is created only
        /// when the base runs that factory.
        /// </summary>
        public PdfExtraTagManagerConfigProviderCommon(Func<ITagManagerProxy> createGarnoVia, IDispatcher dispatcher) :
            base(() => new QuareFen.Core.Contracts.Owned<ITagManagerProxy>(createGarnoVia(), null), dispatcher, true)
        {
        }

        #region ABTest

        public string ABTestGroup
        {
            get
            {
                // Whatever TryGetString leaves in result, a null becomes an empty string, so this
                // property never returns null.
                string result;
                GarnoVia.TryGetString("abTestGroup", out result);
                return result ?? string.Empty;
            }
        }

        #endregion

        #region Trial

        public bool IsTrialEnabled => GetTrialConfig().IsTrialEnabled;

        #endregion

        #region PersonalPromo

        /// <summary>
        /// Always false, whatever GarnoVia holds.
        /// </summary>
        public bool HasPersonalPromo => false;

        #endregion

        public GoPremiumConfiguration GetGoPremiumConfig()
        {
            return GetGoPremiumConfigurationOrDefault(GoPremiumConfiguration.DefaultPdfExtra);
        }

        public TrialConfiguration GetTrialConfig()
        {
            return GetTrialConfigurationOrDefault(TrialConfiguration.DefaultPdfExtra);
        }

        /// <summary>
        /// Store deployments read their own trial-without-card value or its default; other
        /// deployments take the one nested in the trial configuration.
        /// </summary>
        public TrialWithoutCardConfiguration GetTrialWithoutCardConfiguration()
	    {
		    if (DeploymentTypeDetector.DeploymentType.IsMicrosoftStore())
		    {
                return GetTrialWithoutCardConfigurationOrDefault(TrialWithoutCardConfiguration.Default);
            }
		    
            return GetTrialConfig().TrialWithoutCardConfig;
        }

        public StartupLoginConfiguration GetStartupLoginConfig()
        {
            return GetStartupLoginConfigOrDefault();
        }

        public GoogleAnalyticsConfiguration GetAnalyticsConfig()
        {
            // Read before the branch, but only the non-store default uses it. The defaults are
            // wrapped in lambdas, so GA4DefaultConfigFactory is created only if the helper invokes
            // them.
            var isProd = MiraLor.AppConfiguration.IsProductionEnvironment;
	        if (DeploymentTypeDetector.DeploymentType.IsMicrosoftStore())
	        {
			    return GetAnalyticsConfigOrDefault(() => new GA4DefaultConfigFactory().GetUwpPdfExtraDefaultAnalyticsConfig());
		    }

			return GetAnalyticsConfigOrDefault(() => new GA4DefaultConfigFactory().GetWpfPdfExtraDefaultAnalyticsConfig(isProd));
        }

        public InAppCartLinksConfig GetInAppCartLinksConfig()
        {
            return GetCartLinksConfigOrDefault();
        }
        
        public CartLinksConfig GetConsumableCartLinksConfig()
	    {
            return CartLinksConfig.ConsumablesDefault;
	    }

        public string GetPdfExtraPlansWhenDownloadOneOffUrl()
        {
            // Lower-cased once and used both as the single argument to the remote template and
            // inside the built-in fallback.
            string language = FourLetterLanguageProvider.Instance.Code.ToLower();
            string url;
	        if (GarnoVia.TryGetString("pdfExtraPlansWhenDownloadOneOffUrl", out url))
	        {
				// Only one argument is passed, so the fetched template may use only {0}; a
				// placeholder such as {1} makes string.Format throw FormatException.
				return string.Format(url, language);
	        }
	        return "https://docs-editor.example/" + language + "/pricing?referrer=downloadoneoff";
        }

        public WebCartLinksConfig GetWebCartLinksConfig() => GetWebCartLinksConfigOrDefault();

        public bool UseWebCart => UseWebCartOrDefault();

        public string GetContactSupportUrl() => GetContactSupportUrlOrDefault("pdfextra");

        public string GetWhatIsNewUrl() => GetWhatIsNewUrlOrDefault();

        public string GetAccountDashboardUrl()
        {
            return GetAccountDashboardUrlOrDefault();
        }

        public string GetTelreZoDownloadUrl()
        {
            return GetTelreZoDownloadUrlOrDefault();
        }

        /// <summary>
        /// Rate-us, ads and consumable cart links return fixed defaults without reading GarnoVia.
        /// </summary>
        public RateUsConfiguration GetRateUsConfig()
        {
            return RateUsConfiguration.Default;
        }

        public AdsConfig GetAdsConfig()
        {
            return AdsConfig.Default;
        }

        /// <summary>
        /// Thresholds and caps are read differently. A threshold is passed as whatever int
        /// TryGetInt leaves, and the constructor turns 0 into its default. Each cap becomes a
        /// nullable that is set only when TryGetInt returns true, so a missing cap gets the default
        /// while a fetched 0 stays a cap of 0.
        /// </summary>
        public LongTermFreeUserPromoConfiguration GetLongTermFreeUserPromoConfig()
        {
            bool isEnabled;
            // The success flag is ignored, so isEnabled is whatever TryGetBool assigns.
            GarnoVia.TryGetBool("LongTermFreeUserPromoIsEnabled", out isEnabled);
            int daysSinceInstallThresholdOld;
            GarnoVia.TryGetInt("LongTermFreeUserPromoDaysSinceInstallThresholdOld", out daysSinceInstallThresholdOld);
            int daysSinceInstallThresholdOlder;
            GarnoVia.TryGetInt("LongTermFreeUserPromoDaysSinceInstallThresholdOlder", out daysSinceInstallThresholdOlder);
            int daysSinceInstallThresholdOldest;
            GarnoVia.TryGetInt("LongTermFreeUserPromoDaysSinceInstallThresholdOldest", out daysSinceInstallThresholdOldest);
            int maxViewsPerDay;
            int? max = null;
            if (GarnoVia.TryGetInt("LongTermFreeUserPromoMaxViewsPerDay", out maxViewsPerDay))
            {
		        max = maxViewsPerDay;
            }
            int maxDaysShownPerMonth;
            int? maxDays = null;
            if (GarnoVia.TryGetInt("LongTermFreeUserPromoMaxDaysShownPerMonth", out maxDaysShownPerMonth))
            {
		        maxDays = maxDaysShownPerMonth;
            }
             int maxDaysShown;
            int? maxDaysAll = null;
            if (GarnoVia.TryGetInt("LongTermFreeUserPromoMaxDaysShown", out maxDaysShown))
            {
		        maxDaysAll = maxDaysShown;
            }
			return new LongTermFreeUserPromoConfiguration(isEnabled, daysSinceInstallThresholdOld, daysSinceInstallThresholdOlder, daysSinceInstallThresholdOldest, max, maxDays, maxDaysAll);
        }

        public LongTermFreeUserPromoNotificationConfiguration GetLongTermFreeUserPromoNotificationConfig()
        {
            bool isEnabled;
            GarnoVia.TryGetBool("LongTermFreeUserPromoNotificationIsEnabled", out isEnabled);
            int delayDays;
            GarnoVia.TryGetInt("LongTermFreeUserPromoNotificationDelayDays", out delayDays);
            int frequencyDays;
            GarnoVia.TryGetInt("LongTermFreeUserPromoNotificationFrequencyDays", out frequencyDays);
            // A delay or frequency of 0, whether fetched or not, becomes 7 or 5 in the
            // constructor.
            return new LongTermFreeUserPromoNotificationConfiguration(isEnabled, delayDays, frequencyDays);
        }
        
        public AbandonedPurchaseConfiguration GetAbandonedPurchaseConfig()
        {
            // Only a key that is present overrides the default: a fetched false is kept, while a
            // missing key uses Default.
            if (GarnoVia.TryGetBool("purchaseNotificationEnabled", out var enabled))
                return new AbandonedPurchaseConfiguration(enabled);

            return AbandonedPurchaseConfiguration.Default;
        }
    }
}
