/*
 * Answers many configuration interfaces from two sources. The first is a typed configuration
 * obtained through the base class's GetConfig, which is set up with the config path and
 * dispatcher. The second is a TagManagerProxy built by the supplied factory when it is first used.
 * GetDefault and SetDefaultIfNotPresent give each section of the typed configuration a fallback
 * when that section is null. ABTestGroup, the fallback-plan settings and the in-app list are read
 * by key from the proxy. The plans, ads, rate-us, translation and personal promo answers are fixed
 * in code.
 */
using System;
using System.Collections.Generic;
using QuareFen;
using QuareFen.Core.Contracts.Implementations;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.Constants;
using MiraLor.Utils.Analytics;
using OfficeSuite;
using OfficeSuite.TagManager;
using OfficeSuite.TagManager.GoogleAnalytics;
using OfficeSuite.TagManager.GoPremium;
using OfficeSuite.TagManager.GarnoVia.Types;
using OfficeSuite.TagManager.MultiplePlans;
using OfficeSuite.TagManager.PDFExtra;
using OfficeSuite.TagManager.PDFExtra.WinBack;
using OfficeSuite.TagManager.RateUs;
using OfficeSuite.TagManager.StartupLogin;
using OfficeSuite.TagManager.Translation;
using OfficeSuite.TagManager.Trial;

namespace MiraLor.TagManager.Providers
{
    /// <summary>
    /// Provides functionality for managing Tag Manager configurations.
    /// </summary>
    public class WpfPdfExtraTagManagerConfigProvider : 
                TagManagerConfigProvider<WpfPdfExtraTagManagerConfiguration>, 
                Controls.Dialogs.GoPremium.GoPremiumConfigProvider.IGoPremiumConfigurationProvider,
                IWinBackConfigProvider, 
                Controls.Dialogs.Trial.TrialConfigProvider.ITrialConfigurationProvider, 
                IChangeable, 
                Controls.Dialogs.MultiplePlans.IMultiplePlansConfigProvider, 
                ABTests.IABTestGroup, 
                ITrialConfig,
                StartupLogin.IStartupLoginConfigurationProvider,
                Controls.Dialogs.PersonalPromo.IPersonalPromoAdmission,
                IPayProConfigProvider,
                GoogleAnalytics.IGoogleAnalyticsConfig,
                IFallbackPlanConfigProvider,
                ISkipPremiumFeaturesScreenConfigProvider,
                IInAppsWithDisabledTrialConfigProvider,
                Translation.ITranslationConfigProvider,
                IAdsConfigProvider,
                RateUs.IRateUsConfigurationProvider
    {
        /// <summary>
        /// The proxy factory is not called in the constructor. It runs on the first GarnoVia access
        /// and only once, since Lazy's default mode is thread-safe.
        /// </summary>
        private readonly Lazy<TagManagerProxy> garnoViaLazy;
        
        public WpfPdfExtraTagManagerConfigProvider(IDispatcher dispatcher, Func<TagManagerProxy> createGarnoVia)
            : this(PathConstants.PdfExtraTagManagerConfigurationFile, dispatcher, createGarnoVia)
        {
        }
        
        /// <summary>
        /// The base class receives a factory that returns null; the proxy built from createGarnoVia
        /// is reached only through garnoViaLazy.
        /// </summary>
        public WpfPdfExtraTagManagerConfigProvider(string configPath, IDispatcher dispatcher, Func<TagManagerProxy> createGarnoVia) 
            : base(configPath, dispatcher,() => null)
        {
            garnoViaLazy = new Lazy<TagManagerProxy>(createGarnoVia);
        }
        public string ABTestGroup
        {
            get
            {
                // The success flag is ignored, and a null value from the proxy is returned as an
                // empty string.
                GarnoVia.TryGetString("abTestGroup", out var abTestGroup);
                return abTestGroup ?? string.Empty;
            }
        }
        public bool HasPersonalPromo => false;

        /// <summary>
        /// Evaluated on every access through GetTrialConfig, so it reflects whatever GetConfig
        /// returns at that moment.
        /// </summary>
        public bool IsTrialEnabled => GetTrialConfig().IsTrialEnabled;
    
        public TranslationConfiguration TranslationConfiguration => TranslationConfiguration.Default;
        private TagManagerProxy GarnoVia => garnoViaLazy.Value;
        public GoPremiumConfiguration GetGoPremiumConfig() => GetConfig().GoPremiumConfiguration;
        public TrialConfiguration GetTrialConfig() => GetConfig().TrialConfiguration;
        /// <summary>
        /// Unlike the GoPremium and Trial getters, this one falls back to
        /// PayProConfiguration.Default when that section of GetConfig's result is null.
        /// </summary>
        public PayProConfiguration GetPayProConfig() => GetConfig().PayProConfiguration ?? PayProConfiguration.Default;

        /// <summary>
        /// Built anew on each call from constants only: a fixed first argument, then a map from the
        /// five plan keys (yearly, yearlyTeam, monthly, monthlyTeam and oneoff) to product ids,
        /// then empty strings around false. Neither the configuration nor the proxy is consulted.
        /// </summary>
        public MultiplePlansConfiguration GetMultiplePlansConfig()
        {
            return new MultiplePlansConfiguration(
                "orange",
                new Dictionary<string, string>
                {
                    {"yearly", "com.quarefen.pdfextra.windows.personal-convert.49.99.14trial.yearly"},
                    {"yearlyTeam", "com.quarefen.pdfextra.windows.team-convert.149.99.yearly"},
                    {"monthly", "com.quarefen.pdfextra.windows.personal-convert.8.99.notrial.monthly"},
                    {"monthlyTeam", "com.quarefen.pdfextra.windows.team-convert.24.99.notrial.monthly"},
                    {"oneoff", "com.quarefen.pdfextra.windows.hb.2021.99.99.oneoff"},
                }, 
                string.Empty, 
                false,
                string.Empty);
        }

        public WinBackConfiguration GetWinBackConfig() => GetConfig().WinBackConfiguration;
        public StartupLoginConfiguration GetStartupLoginConfig() => GetConfig().StartupLoginConfiguration;
        public GoogleAnalyticsConfiguration GetAnalyticsConfig() => GetConfig().GoogleAnalyticsConfiguration;
        public SkipPremiumFeaturesScreenConfiguration GetSkipPremiumFeaturesScreenConfig() => GetConfig().SkipPremiumFeaturesScreenConfiguration;
        
        /// <summary>
        /// Four values are read from the proxy and their success flags are ignored, so a missing
        /// key contributes whatever the proxy leaves in the out variable.
        /// </summary>
        public FallbackPlanConfiguration GetFallbackPlanConfig()
        {
            GarnoVia.TryGetInt("initialFreeTrialFallbackShowCount", out var initialFreeTrialFallbackShowCount);
            GarnoVia.TryGetInt("freeTrialFallbackFrequency", out var freeTrialFallbackFrequency);
            GarnoVia.TryGetInt("oneOffFallbackFrequency", out var oneOffFallbackFrequency);
            GarnoVia.TryGetBool("useOldFallbackFlow", out var useOldFallbackFlow);

            // The arguments follow the order of the reads above: the initial show count, the two
            // frequencies, then the flag.
            return new FallbackPlanConfiguration(initialFreeTrialFallbackShowCount, freeTrialFallbackFrequency, oneOffFallbackFrequency, useOldFallbackFlow);
        }

        /// <summary>
        /// When the key is present, its value is split on '|' with empty entries dropped. So
        /// "a||b|" gives "a" and "b", and an empty string gives an empty sequence rather than the
        /// fallback.
        /// </summary>
        public IEnumerable<string> GetInAppsWithDisabledTrial()
        {
            if (GarnoVia.TryGetString("inAppsWithDisabledTrial", out var inAppsString))
            {
                return inAppsString.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            }

            // Only a missing key yields this single built-in product id.
            return new[] { "com.quarefen.pdfextra.windows.personal-noconvert.49.99.14trial.yearly" };
        }
        
        /// <summary>
        /// Fixed in code and created anew on each call; nothing is read from configuration.
        /// </summary>
        public AdsConfig GetAdsConfig() => new AdsConfig(false, string.Empty);
        
        public RateUsConfiguration GetRateUsConfig() => RateUsConfiguration.Default;

        /// <summary>
        /// Passes a freshly constructed configuration through SetDefaultIfNotPresent, so each of
        /// the seven sections that is null comes out as that section's fallback.
        /// </summary>
        protected override WpfPdfExtraTagManagerConfiguration GetDefault()
        {
            var config = new WpfPdfExtraTagManagerConfiguration();
            return SetDefaultIfNotPresent(config);
        }

        /// <summary>
        /// Returns a new object instead of modifying the argument, and accepts a null argument
        /// because each helper uses ?. Only the seven sections listed are carried over; each is
        /// kept if present and replaced by its default if null.
        /// </summary>
        protected override WpfPdfExtraTagManagerConfiguration SetDefaultIfNotPresent(WpfPdfExtraTagManagerConfiguration tagManagerConfig)
        {
            return new WpfPdfExtraTagManagerConfiguration
            {
                GoPremiumConfiguration = GetGoPremiumConfigurationOrDefault(tagManagerConfig),
                TrialConfiguration = GetTrialConfigurationOrDefault(tagManagerConfig),
                WinBackConfiguration = GetWinBackConfigOrDefault(tagManagerConfig),
                PayProConfiguration = GetPayProConfigOrDefault(tagManagerConfig),
                SkipPremiumFeaturesScreenConfiguration = GetSkipPremiumFeaturesScreenConfigOrDefault(tagManagerConfig),
                StartupLoginConfiguration = GetStartupLoginConfigOrDefault(tagManagerConfig),
                GoogleAnalyticsConfiguration = GetGoogleConfigurationOrDefault(tagManagerConfig),
            };
        }
        
        private GoogleAnalyticsConfiguration GetGoogleConfigurationOrDefault(WpfPdfExtraTagManagerConfiguration tagManagerConfig)
        {
            // The default is built before the ?? check, so it is created even when the
            // configuration already has an analytics section. isBuildTypeProd() selects which
            // variant is built.
            GoogleAnalyticsConfiguration defaultAnalyticsConfig = new GA4DefaultConfigFactory().GetWpfPdfExtraDefaultAnalyticsConfig(isBuildTypeProd());
            return tagManagerConfig?.GoogleAnalyticsConfiguration ?? defaultAnalyticsConfig;
        }
        
        private PayProConfiguration GetPayProConfigOrDefault(WpfPdfExtraTagManagerConfiguration tagManagerConfig)
        {
            return tagManagerConfig?.PayProConfiguration ?? PayProConfiguration.Default;
        }

        private StartupLoginConfiguration GetStartupLoginConfigOrDefault(WpfPdfExtraTagManagerConfiguration tagManagerConfig)
        {
            return tagManagerConfig?.StartupLoginConfiguration ?? StartupLoginConfiguration.Default;
        }
        
        private WinBackConfiguration GetWinBackConfigOrDefault(WpfPdfExtraTagManagerConfiguration tagManagerConfig)
        {
            return tagManagerConfig?.WinBackConfiguration ?? WinBackConfiguration.Default;
        }
        
        private TrialConfiguration GetTrialConfigurationOrDefault(WpfPdfExtraTagManagerConfiguration tagManagerConfig)
        {
            // Trial and GoPremium fall back to their PdfExtra defaults, while the other sections
            // use Default.
            return tagManagerConfig?.TrialConfiguration ?? TrialConfiguration.DefaultPdfExtra;
        }
        
        private GoPremiumConfiguration GetGoPremiumConfigurationOrDefault(WpfPdfExtraTagManagerConfiguration tagManagerConfig)
        {
            return tagManagerConfig?.GoPremiumConfiguration ?? GoPremiumConfiguration.DefaultPdfExtra;
        }

        private SkipPremiumFeaturesScreenConfiguration GetSkipPremiumFeaturesScreenConfigOrDefault(WpfPdfExtraTagManagerConfiguration tagManagerConfig)
        {
            return tagManagerConfig?.SkipPremiumFeaturesScreenConfiguration ?? SkipPremiumFeaturesScreenConfiguration.Default;
        }
    }
}
