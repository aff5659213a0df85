/*
 * Supplies the store build's tag-manager settings through many provider interfaces. Only the
 * go-premium, in-app and analytics sections come from the loaded configuration, and each falls
 * back to its own default when absent. The other interface members return fixed values: no A/B
 * group, default translation and rate-us settings, an empty subscription id, ads disabled, and
 * one-step configuration switched off.
 */
using System;
using System.Collections.Generic;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.Controls.Dialogs.GoPremium.GoPremiumConfigProvider;
using MiraLor.TagManager;
using MiraLor.TagManager.Providers;
using MiraLor.TagManager.Providers.ABTests;
using MiraLor.TagManager.Providers.GoogleAnalytics;
using MiraLor.TagManager.Providers.InApps;
using MiraLor.TagManager.Providers.RateUs;
using MiraLor.TagManager.Providers.Translation;
using MiraLor.Utils.Analytics;
using OfficeSuite.TagManager;
using OfficeSuite.TagManager.GoogleAnalytics;
using OfficeSuite.TagManager.GoPremium;
using OfficeSuite.TagManager.OneStep;
using OfficeSuite.TagManager.PDFExtra;
using OfficeSuite.TagManager.RateUs;
using OfficeSuite.TagManager.Translation;

namespace PDFEditorApp.TagManager
{
    public class UwpPdfExtraTagManagerConfigProvider : TagManagerConfigProvider<UwpPdfExtraTagManagerConfiguration>, IGoPremiumConfigurationProvider,
        IABTestGroup, IUwpPdfExtraInAppsConfigProvider, IChangeable, IInApps, IFeaturedInApp, IGoogleAnalyticsConfig, IInAppsModeProvider,
        IOneStepConfigProvider, ITranslationConfigProvider, IAdsConfigProvider, IRateUsConfigurationProvider
    {
        /// <summary>
        /// Chains to the second constructor with the PDF editor configuration file path.
        /// </summary>
        public UwpPdfExtraTagManagerConfigProvider(IDispatcher dispatcher) : this(MiraLor.PathConstants.PdfExtraTagManagerConfigurationFile, dispatcher)
        {
        }

        /// <summary>
        /// The base also gets a delegate that returns null.
        /// </summary>
        public UwpPdfExtraTagManagerConfigProvider(string configPath, IDispatcher dispatcher) : base(configPath, dispatcher, () => null)
        {
        }

        /// <summary>
        /// Null means this build reports no A/B test group.
        /// </summary>
        public string ABTestGroup => null;

        public TranslationConfiguration TranslationConfiguration => TranslationConfiguration.Default;

        public GoPremiumConfiguration GetGoPremiumConfig()
        {
            return GetConfig().UwpGoPremiumConfiguration;
        }

        public string GetSubscriptionId()
        {
            return string.Empty;
        }

        public UwpPdfExtraInAppsConfig GetUwpPdfExtraInAppsConfig()
        {
            return GetConfig().InApps;
        }

        public GoogleAnalyticsConfiguration GetAnalyticsConfig()
        {
            return GetConfig().GoogleAnalyticsConfiguration;
        }

        public IEnumerable<string> InApps()
        {
            var uwpIapsConfig = GetUwpPdfExtraInAppsConfig();
            // Order is personal, ultimate, then one-off; any of them may be null if the config
            // section leaves it unset.
            return new[] { uwpIapsConfig.PersonalInApp, uwpIapsConfig.UltimateInApp, uwpIapsConfig.OneOffInApp };
        }

        /// <summary>
        /// The ultimate in-app is the featured one, which the fallback helper uses to look up trial
        /// availability.
        /// </summary>
        public string GetFeaturedInApp()
        {
            return GetUwpPdfExtraInAppsConfig().UltimateInApp;
        }

        public bool ShouldUseOneStepConfig()
        {
            // Callers have to check this before calling GetOneStepConfig, which throws in this
            // build.
            return false;
        }

        public OneStepConfiguration GetOneStepConfig()
        {
            // One-step configuration is not supported here, so any call throws
            // NotSupportedException.
            throw new NotSupportedException();
        }

        public AdsConfig GetAdsConfig()
        {
            // Ads are reported as off, with an empty string as the second argument.
            return new AdsConfig(false, string.Empty);
        }

        public RateUsConfiguration GetRateUsConfig()
        {
            return RateUsConfiguration.Default;
        }

        protected override UwpPdfExtraTagManagerConfiguration GetDefault()
        {
            // Built from a fresh object, so each section the new object leaves null is filled by
            // the matching fallback below.
            var default1 = new UwpPdfExtraTagManagerConfiguration();
            return SetDefaultIfNotPresent(default1);
        }

        protected override UwpPdfExtraTagManagerConfiguration SetDefaultIfNotPresent(UwpPdfExtraTagManagerConfiguration tagManagerConfig)
        {
            // Returns a new object rather than modifying the argument, and copies only these three
            // sections; a null argument gives an all-default result.
            return new UwpPdfExtraTagManagerConfiguration
            {
                UwpGoPremiumConfiguration = GetGoPremiumConfigurationOrDefault(tagManagerConfig),
                InApps = GetInAppsConfigOrDefault(tagManagerConfig),
                GoogleAnalyticsConfiguration = GetGoogleAnalyticsConfigOrDefault(tagManagerConfig),
            };
        }

        private GoogleAnalyticsConfiguration GetGoogleAnalyticsConfigOrDefault(UwpPdfExtraTagManagerConfiguration tagManagerConfig)
        {
            // The default is built on every call, even when the loaded section is present.
            var defaultGoogleAnalytics = new GA4DefaultConfigFactory().GetUwpPdfExtraDefaultAnalyticsConfig();
            return tagManagerConfig?.GoogleAnalyticsConfiguration ?? defaultGoogleAnalytics;
        }

        private UwpPdfExtraInAppsConfig GetInAppsConfigOrDefault(UwpPdfExtraTagManagerConfiguration tagManagerConfig)
        {
            return tagManagerConfig?.InApps ?? UwpPdfExtraInAppsConfig.Default;
        }

        private GoPremiumConfiguration GetGoPremiumConfigurationOrDefault(UwpPdfExtraTagManagerConfiguration tagManagerConfig)
        {
            return tagManagerConfig?.UwpGoPremiumConfiguration ?? GoPremiumConfiguration.DefaultPdfExtra;
        }
    }
}
