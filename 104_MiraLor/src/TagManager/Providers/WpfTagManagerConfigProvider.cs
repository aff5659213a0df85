/*
 * Answers the app's many configuration interfaces from one object. Most members forward to
 * inherited OrDefault helpers, and several features are read key by key from the object
 * GetGarnoVia returns. Each hand-built reader follows the same pattern: required keys are fetched
 * with TryGet calls chained by &&, so the first missing key stops further reads, and then either a
 * configuration is built or a static Default is returned whole. This class stores no results, so
 * each getter repeats its lookups on every call, and derived members such as HasPersonalPromo,
 * IsTrialEnabled, GetInApps and GetFeaturedInApp re-run the full parsing. The promo filter
 * supplied at construction picks among three personal promo slots.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Logging;
using MiraLor.Controls.Dialogs.GoPremium.GoPremiumConfigProvider;
using MiraLor.Controls.Dialogs.MultiplePlans;
using MiraLor.Controls.Dialogs.PersonalPromo;
using MiraLor.Controls.Dialogs.Trial.TrialConfigProvider;
using MiraLor.RateService;
using MiraLor.Utils.Analytics;
using MiraLor.Utils.Properties;
using OfficeSuite.TagManager;
using OfficeSuite.TagManager.TorlatixConsumables;
using OfficeSuite.TagManager.AIAssistant;
using OfficeSuite.TagManager.AppLinks;
using OfficeSuite.TagManager.Collaboration;
using OfficeSuite.TagManager.Extensions;
using OfficeSuite.TagManager.GoogleAnalytics;
using OfficeSuite.TagManager.GoPremium;
using OfficeSuite.TagManager.Mail;
using OfficeSuite.TagManager.GarnoVia.Types;
using OfficeSuite.TagManager.MultiplePlans;
using OfficeSuite.TagManager.PersonalPromo;
using OfficeSuite.TagManager.PurchaseNotification;
using OfficeSuite.TagManager.RateProduct;
using OfficeSuite.TagManager.RateUs;
using OfficeSuite.TagManager.StartupLogin;
using OfficeSuite.TagManager.SurveyDuringUsage;
using OfficeSuite.TagManager.Translation;
using OfficeSuite.TagManager.Trial;
using OfficeSuite.TagManager.ViewMode;
using OfficeSuite.TagManager.WinBack;
using OfficeSuite.TagManager.WPF;
using PhoenixOffice.PromotionPopup;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MiraLor.TagManager.Providers
{
    /// <summary>
    /// Implements many provider interfaces so one instance can serve all of them. Several
    /// interfaces share one source, for example GetInApps, InApps and GetFeaturedInApp all derive
    /// from the multiple-plans configuration.
    /// </summary>
    public class WpfTagManagerConfigProvider :
        OfficeSuiteTagManagerConfigProvider,
        ITorlatixConsumablesConfigProvider,
        IAdsConfigProvider,
        IChangeable,
        IConsumablesConfigProvider,
        IExportPdfFormatProvider,
        IFireBaseConfig,
        IPdfExtraBannerConfigProvider,
        ITrialConfig,
        WinBack.IWinBackConfigurationProvider,
        ViewMode.IViewModeConfigurationProvider,
        Translation.ITranslationConfigProvider,
        SurveyDuringUsage.ISurveyDuringUsageConfigurationProvider,
        StartupLogin.IStartupLoginConfigurationProvider,
        RateUs.IRateUsConfigurationProvider,
        RateUs.IStoreRateUsConfigurationProvider,
        PurchaseNotification.IAbandonedPurchaseConfigProvider,
        MailTranslations.IMailTranslationsConfigurationProvider,
        InApps.IFeaturedInApp,
        InApps.IInApps,
        InApps.IWpfMultiInAppsProvider,
        GoogleAnalytics.IGoogleAnalyticsConfig,
        EmailConsent.IEmailConsentConfigProvider,
        Collaboration.IAutoSaveConfigurationProvider,
        AppLinks.IAppLinksConfigProvider,
        AppLinks.ICartLinksConfigProvider,
        AppLinks.IOfficeSuiteAppsLinksConfigProvider,
        AIAssistant.IAIAssistantConfigProvider,
        ABTests.IABTestGroup,
        IRateProductConfigurationProvider,
        ITrialConfigurationProvider,
        ITrialWithoutCardConfigProvider,
        IPersonalPromoAdmission,
        IPersonalPromoConfigProvider,
        IMultiplePlansConfigProvider,
        IGoPremiumConfigurationProvider
    {
        // Chooses which of the three personal promo configurations applies in
        // GetPersonalPromoConfig; it is required, and the constructor throws ArgumentNullException
        // for null.
        private readonly IPromoFilter promoFilter;
        // Forwarded unchanged as the argument of GetViewModeConfigOrDefault on every
        // GetViewModeConfig call.
        private readonly bool enableViewModeInDebug;

        public WpfTagManagerConfigProvider(
            IPromoFilter promoFilter,
            bool enableViewModeInDebug,
            Func<ITagManagerProxy> createGarnoVia,
            IDispatcher dispatcher) :
            base(createGarnoVia, dispatcher)
        {
            this.promoFilter = promoFilter ?? throw new ArgumentNullException(nameof(promoFilter));
            this.enableViewModeInDebug = enableViewModeInDebug;
        }

        public string ABTestGroup => GetGarnoViaAbTestGroupOrDefault();

        // Builds all three promo slots and runs the filter on each read rather than returning a
        // stored flag.
        public bool HasPersonalPromo => GetPersonalPromoConfig().HasPersonalPromo();

        public bool IsTrialEnabled => GetTrialConfig().IsTrialEnabled;

        public AIAssistantConfiguration AIAssistantConfiguration => GetAIAssistantConfig(AIAssistantConfiguration.DefaultWpf);

        public TorlatixConsumablesConfiguration TorlatixConsumablesConfiguration => GetTorlatixConsumablesConfig(TorlatixConsumablesConfiguration.Default);

        public bool GetIsTranslationEnabled()
        {
            return GetIsTranslationEnabledOrDefault(false);
        }

        public PDFTranslationConfiguration GetPDFTranslationConfiguration()
        {
            return GetPDFTranslationConfigOrDefault();
        }

        public GoPremiumConfiguration GetGoPremiumConfig()
        {
            return GetGoPremiumConfigurationOrDefault(GoPremiumConfiguration.Default);
        }

        public SurveyDuringUsageConfiguration GetSurveyDuringUsageConfig()
        {
            return GetSurveyDuringUsageConfigurationOrDefault(SurveyDuringUsageConfiguration.Default);
        }

        public StoreRateUsConfiguration GetStoreRateUsConfig()
        {
            // The fallback handed to the inherited helper is the Amazon store variant,
            // AmazontStoreDefault, not a generic Default.
            return GetStoreRateUsConfigurationOrDefault(StoreRateUsConfiguration.AmazontStoreDefault);
        }

        public IViewModeConfiguration GetViewModeConfig()
        {
            return GetViewModeConfigOrDefault(enableViewModeInDebug);
        }

        // Reads the Amazon rate dialog settings. The enabled flag, max views, minimum launches and
        // minimum days since first launch must all be present, or
        // RateProductConfiguration.AmazonStoreDefault is returned; read values are never mixed
        // with default ones.
        public RateProductConfiguration GetRateConfig()
        {
            var tagManager = GetGarnoVia();
            // The forced version is the only optional key and becomes null when it is absent or
            // unreadable as a version.
            return tagManager.TryGetBool("AmazonRateDialogEnabled", out bool amazonRateDialogEnabled)
                && tagManager.TryGetInt("AmazonRateDialogMaxViews", out int amazonRateDialogMaxViews)
                && tagManager.TryGetInt("AmazonRateDialogMinNumberOfLaunches", out int amazonRateDialogMinNumberOfLaunches)
                && tagManager.TryGetInt("AmazonRateDialogMinNumberOfDaysSinceFirstLaunch", out int amazonRateDialogMinNumberOfDaysSinceFirstLaunch)
                    ? new RateProductConfiguration(
                        amazonRateDialogEnabled,
                        amazonRateDialogMaxViews,
                        amazonRateDialogMinNumberOfLaunches,
                        amazonRateDialogMinNumberOfDaysSinceFirstLaunch,
                        tagManager.TryGetVersion("AmazonRateDialogForcedVersion", out Version? version) ? version : null)
                    : RateProductConfiguration.AmazonStoreDefault;
        }

        public int GetDaysBeforeRedisplay()
        {
            return GetDaysBeforeRedisplayOrDefault();
        }

        // Reads the three numbered slots independently, so a slot with a missing or malformed key
        // falls back to PersonalPromoConfiguration.Default while the others keep their values. For
        // example, valid slots 1 and 3 with slot 2 missing give [slot1, Default, slot3].
        public PersonalPromoConfiguration GetPersonalPromoConfig()
        {
            PersonalPromoConfiguration[] promoConfigs = new PersonalPromoConfiguration[]
            {
                GetPersonalPromoConfigurationOrDefault(PersonalPromoConfiguration.Default, configId: 1),
                GetPersonalPromoConfigurationOrDefault(PersonalPromoConfiguration.Default, configId: 2),
                GetPersonalPromoConfigurationOrDefault(PersonalPromoConfiguration.Default, configId: 3),
            };

            // The filter decides which slot applies, with Default passed as its fallback.
            return promoFilter.GetCorrespondingConfig(promoConfigs, PersonalPromoConfiguration.Default);
        }

        public TrialConfiguration GetTrialConfig()
        {
            return GetTrialConfigurationOrDefault(TrialConfiguration.Default);
        }

        public TrialWithoutCardConfiguration GetTrialWithoutCardConfiguration()
        {
            // Taken from the trial configuration, so it follows whatever GetTrialConfig resolved,
            // including its default.
            return GetTrialConfig().TrialWithoutCardConfig;
        }

        public MultiplePlansConfiguration GetMultiplePlansConfig()
        {
            return GetMultiplePlansConfigOrDefault();
        }

        public RateUsConfiguration GetRateUsConfig()
        {
            return GetRateUsConfigOrDefault();
        }

        // Each call re-reads and re-validates the multiple-plans keys and returns that
        // configuration's own InApps dictionary.
        public IDictionary<string, string> GetInApps()
        {
            return GetMultiplePlansConfigOrDefault().InApps;
        }

        public IEnumerable<string> InApps()
        {
            return GetInApps().Values;
        }

        public string GetFeaturedInApp()
        {
            // The indexer throws KeyNotFoundException if "personal" is absent. A configuration
            // built from read keys always has it because ValidateMultiplePlans requires it, so
            // only the fallback path depends on the contents of
            // MultiplePlansConfiguration.Default.
            return GetMultiplePlansConfigOrDefault().InApps["personal"];
        }

        // Builds the win-back configuration from severity levels and numbered display rules. Each
        // of the High, Normal and Low severities is added only when its key exists, so the map
        // holds zero to three entries. At least one entry and a positive rule count are required;
        // otherwise WinBackConfiguration.Default is returned.
        public WinBackConfiguration GetWinBackConfig()
        {
            var tagManager = GetGarnoVia();
            var severities = new Dictionary<WinBackSeverity, int>();
            if (tagManager.TryGetInt("winBackSeverityHigh", out int severityHigh))
            {
                severities.Add(WinBackSeverity.High, severityHigh);
            }

            if (tagManager.TryGetInt("winBackSeverityNormal", out int severityNormal))
            {
                severities.Add(WinBackSeverity.Normal, severityNormal);
            }

            if (tagManager.TryGetInt("winBackSeverityLow", out int severityLow))
            {
                severities.Add(WinBackSeverity.Low, severityLow);
            }

            if (severities.Any() &&
                tagManager.TryGetInt("winBackDisplayRulesCount", out int displayRulesCount) &&
                displayRulesCount > 0)
            {
                var displayRulesConfigs = new List<DisplayRuleConfig>();
                // Format templates where {0} is the zero-based rule index, so rule 2 reads
                // winBackDisplayRule2Period, winBackDisplayRule2MaxViews and so on.
                string displayRulePeriodSymbol = "winBackDisplayRule{0}Period";
                string displayRuleMaxViewsSymbol = "winBackDisplayRule{0}MaxViews";
                string displayRuleFrequencySymbol = "winBackDisplayRule{0}Frequency";
                string displayRuleMaxViewsPerDaySymbol = "winBackDisplayRule{0}MaxViewsPerDay";
                // A rule that is missing any key or has an unparsable period is skipped without
                // failing the whole configuration. The list can therefore be shorter than
                // displayRulesCount, or even empty, and the configuration is still returned.
                for (int i = 0; i < displayRulesCount; i++)
                {
                    if (tagManager.TryGetString(string.Format(displayRulePeriodSymbol, i), out string periodAsString) &&
                        TryParseWinBackPeriod(periodAsString, out DisplayRulePeriod period) &&
                        tagManager.TryGetInt(string.Format(displayRuleMaxViewsSymbol, i), out int maxViews) &&
                        tagManager.TryGetInt(string.Format(displayRuleFrequencySymbol, i), out int frequency) &&
                        tagManager.TryGetInt(string.Format(displayRuleMaxViewsPerDaySymbol, i), out int maxViewsPerDay))
                    {
                        // The constructor takes maxViewsPerDay before frequency, the reverse of
                        // the order in which the keys are read.
                        displayRulesConfigs.Add(new DisplayRuleConfig(period, maxViews, maxViewsPerDay, frequency));
                    }
                }

                return new WinBackConfiguration(severities, displayRulesConfigs);
            }

            return WinBackConfiguration.Default;
        }

        public AutoSaveConfiguration GetAutoSaveConfig()
        {
            return GetAutoSaveConfigurationOrDefault();
        }

        public StartupLoginConfiguration GetStartupLoginConfig()
        {
            return GetStartupLoginConfigOrDefault();
        }

        public MailTranslationsConfiguration GetMailTranslationsConfig()
        {
            return GetMailTranslationsConfigOrDefault();
        }

        public GoogleAnalyticsConfiguration GetAnalyticsConfig()
        {
            // The default factory is passed as a lambda, so GA4DefaultConfigFactory and
            // isBuildTypeProd run only if the helper invokes it.
            return GetAnalyticsConfigOrDefault(() => new GA4DefaultConfigFactory().GetWpfOfficeSuiteDefaultAnalyticsConfig(isBuildTypeProd()));
        }

        // Reads the advertisement list. Both advertisementsEnabled and adsCount must exist, and
        // then every index must supply both an open link and an image URL. A single incomplete ad
        // makes the count check fail, and the method returns AdsConfig.Default.
        public AdsConfig GetAdsConfig()
        {
            var tagManager = GetGarnoVia();
            if (tagManager.TryGetBool("advertisementsEnabled", out bool advertisementsEnabled) &&
                tagManager.TryGetInt("adsCount", out int advertisementsCount))
            {
                // Any exception raised inside, such as the ArgumentOutOfRangeException that the
                // List constructor throws for a negative adsCount, is caught and leads to the
                // default.
                try
                {
                    var advertisements = new List<Advertisement>(advertisementsCount);
                    for (int i = 0; i < advertisementsCount; i++)
                    {
                        if (tagManager.TryGetString($"ad{i}OpenLink", out string openLink) &&
                            tagManager.TryGetString($"ad{i}ImageUrl", out string imageUrl))
                        {
                            advertisements.Add(new Advertisement(openLink, imageUrl));
                        }
                    }

                    // For example, adsCount 3 with ad1ImageUrl missing collects 2 ads, and 2 is
                    // not 3, so the default is returned. With adsCount 0 the empty list passes
                    // this check and takes the single-ad branch, giving a configuration with no
                    // ads and interval 0.
                    if (advertisements.Count == advertisementsCount)
                    {
                        // sendImpressions is optional, and the success result of its lookup is
                        // ignored.
                        tagManager.TryGetBool("sendImpressions", out bool sendImpressions);
                        // Two or more ads require adsRotateIntervalInMinutes of at least 1, or the
                        // method falls through to the default. A single ad always gets interval 0.
                        if (advertisements.Count > 1)
                        {
                            if (tagManager.TryGetInt("adsRotateIntervalInMinutes", out int adsRotateIntervalInMinutes) && adsRotateIntervalInMinutes >= 1)
                            {
                                return new AdsConfig(advertisementsEnabled, advertisements, adsRotateIntervalInMinutes, sendImpressions);
                            }
                        }
                        else
                        {
                            return new AdsConfig(advertisementsEnabled, advertisements, 0, sendImpressions);
                        }
                    }
                }
                catch
                {
                }
            }

            return AdsConfig.Default;
        }

        // Only the presence of purchaseNotificationEnabled matters: a stored false still yields a
        // new configuration with isEnabled false rather than the default.
        public AbandonedPurchaseConfiguration GetAbandonedPurchaseConfig()
        {
            var tagManager = GetGarnoVia();
            if (tagManager.TryGetBool("purchaseNotificationEnabled", out bool isEnabled))
            {
                return new AbandonedPurchaseConfiguration(isEnabled);
            }

            return AbandonedPurchaseConfiguration.Default;
        }

        public string GetExportToWordFormat()
        {
            return GetExportToWordFormatOrDefault();
        }

        public string GetExportToExcelFormat()
        {
            return GetExportToExcelFormatOrDefault();
        }

        public CartLinksConfig GetCartLinksConfig()
        {
            return GetCartLinksConfigOrDefault();
        }

        public CartLinksConfig GetConsumableCartLinksConfig()
        {
            return GetConsumablesCartLinksConfigOrDefault();
        }

        public string GetOfficeSuite2020DownloadUrl()
        {
            return GetOfficeSuite2020DownloadUrlOrDefault();
        }

        public string GetOfficeSuite2021DownloadUrl()
        {
            return GetOfficeSuite2021DownloadUrlOrDefault();
        }

        public string GetOfficeSuitePlansWhenDownloadOneOffUrl()
        {
            return GetOfficeSuitePlansWhenDownloadOneOffUrlOrDefault();
        }

        public string GetAccountDashboardUrl()
        {
            return GetAccountDashboardUrlOrDefault();
        }

        public string GetPdfExtraDirectDownloadUrl()
        {
            return GetPdfExtraDirectDownloadUrlOrDefault();
        }

        public string GetPdfExtraDownloadUrl()
        {
            return GetPdfExtraDownloadUrlOrDefault();
        }

        public string GetTelreZoDownloadUrl()
        {
            return GetTelreZoDownloadUrlOrDefault();
        }

        // Reads one numbered slot; for example, configId 2 reads personalPromo2IsEnabled,
        // personalPromo2DiscountCode, personalPromo2DiscountPercentage and
        // personalPromo2PromotionalDays. All four keys must exist. A missing key returns the
        // caller's fallback silently, while a parsing or construction failure is logged before
        // falling back.
        private PersonalPromoConfiguration GetPersonalPromoConfigurationOrDefault(PersonalPromoConfiguration defaultConfiguration, int configId)
        {
            var tagManager = GetGarnoVia();
            if (tagManager.TryGetBool($"personalPromo{configId}IsEnabled", out bool personalPromoIsEnabled) &&
                tagManager.TryGetString($"personalPromo{configId}DiscountCode", out string personalPromoDiscountCode) &&
                tagManager.TryGetInt($"personalPromo{configId}DiscountPercentage", out int personalPromoDiscountPercentage) &&
                tagManager.TryGetString($"personalPromo{configId}PromotionalDays", out string promotionalDays))
            {
                // The try covers both ParsePromotionalDays and the constructor, so a bad day list
                // such as "1,x" is logged instead of propagating.
                try
                {
                    return new PersonalPromoConfiguration(personalPromoIsEnabled, personalPromoDiscountCode,
                        personalPromoDiscountPercentage, ParsePromotionalDays(promotionalDays));
                }
                catch (Exception ex)
                {
                    Log.WriteRelease(nameof(WpfTagManagerConfigProvider), $"Failed to download tag manager PersonalPromo configuration. {ex}");
                }
            }

            return defaultConfiguration;
        }

        // Splits on spaces and commas, drops empty pieces and sorts ascending, so "7, 1 3" becomes
        // [1, 3, 7]. Duplicates are kept, any non-integer piece throws FormatException from
        // int.Parse, and an empty or separator-only string gives an empty list.
        private IEnumerable<int> ParsePromotionalDays(string promotionalDays)
        {
            return promotionalDays.Split(new string[] { " ", "," }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(int.Parse).OrderBy(x => x).ToList();
        }

        // A plans dictionary is accepted only when it has personal, family and home entries and no
        // null or empty value; extra types are allowed.
        private bool ValidateMultiplePlans(IDictionary<string, string> inApps)
        {
            return inApps.ContainsKey("personal")
                && inApps.ContainsKey("family")
                && inApps.ContainsKey("home")
                && !inApps.Values.Any(string.IsNullOrEmpty);
        }

        // Requires showMonthlyPrices, colorBuyButton and multiplePlansMaxInApps, then scans
        // indices 0 to multiplePlansMaxInApps - 1 and maps each type to its product value. Indices
        // missing either key are skipped, and a later index with the same type overwrites an
        // earlier one.
        private MultiplePlansConfiguration GetMultiplePlansConfigOrDefault()
        {
            var tagManager = GetGarnoVia();

            if (tagManager.TryGetBool("showMonthlyPrices", out bool showMonthlyPrices) &&
                tagManager.TryGetString("colorBuyButton", out string buyButtonColor) &&
                tagManager.TryGetInt("multiplePlansMaxInApps", out int multiplePlansMaxInApps))
            {
                Dictionary<string, string> inApps = new();
                // A zero or negative maximum skips the loop, leaving an empty dictionary that
                // fails validation.
                for (int i = 0; i < multiplePlansMaxInApps; i++)
                {
                    string inAppSymbol = $"multiplePlansInApp{i}";
                    string inAppTypeSymbol = $"multiplePlansInApp{i}Type";
                    if (tagManager.TryGetString(inAppSymbol, out string? inApp) && tagManager.TryGetString(inAppTypeSymbol, out string? inAppType))
                    {
                        inApps[inAppType] = inApp;
                    }
                }

                // discountCode and fallbackInApp are optional, and their lookup results are
                // ignored.
                tagManager.TryGetString("discountCode", out string? discountCode);
                tagManager.TryGetString("fallbackInApp", out string? fallbackInApp);
                if (ValidateMultiplePlans(inApps))
                {
                    return new MultiplePlansConfiguration(
                        buyButtonColor,
                        inApps,
                        discountCode,
                        showMonthlyPrices,
                        fallbackInApp);
                }
            }

            return MultiplePlansConfiguration.Default;
        }

        // Requires all seven rate-us keys plus a positive launch count, so rateUsProductLaunches
        // of 0 returns RateUsConfiguration.Default.
        private RateUsConfiguration GetRateUsConfigOrDefault()
        {
            var tagManager = GetGarnoVia();
            if (tagManager.TryGetBool("rateUsIsEnabled", out bool rateUsIsEnabled) &&
                tagManager.TryGetString("rateUsCustomerType", out string rateUsCustomerTypeValue) &&
                tagManager.TryGetInt("rateUsDelayDays", out int rateUsDelayDaysValue) &&
                tagManager.TryGetInt("rateUsSurveyVersion", out int rateUsSurveyVersion) &&
                tagManager.TryGetString("rateUsNegativeUrl", out string rateUsNegativeUrl) &&
                tagManager.TryGetString("rateUsPositiveAnonymousUrl", out string rateUsPositiveAnonymousUrl) &&
                tagManager.TryGetInt("rateUsProductLaunches", out int rateUsProductLaunches) &&
                rateUsProductLaunches > 0)
            {
                // The customer type string must name a CustomerType member in any casing; numeric
                // strings also parse, because Enum.TryParse accepts them. Any other value returns
                // the default, and the review provider is always ReviewProvider.G2.
                if (Enum.TryParse<CustomerType>(rateUsCustomerTypeValue, ignoreCase: true, out var customerType))
                {
                    return new RateUsConfiguration(rateUsIsEnabled, customerType, rateUsSurveyVersion, rateUsDelayDaysValue, rateUsNegativeUrl, ReviewProvider.G2, rateUsPositiveAnonymousUrl, rateUsProductLaunches);
                }
            }

            return RateUsConfiguration.Default;
        }

        // Parses "start-end" into a DisplayRulePeriod, so "7-30" gives (7, 30), and any exception
        // counts as failure. A single number such as "7" fails on the missing second element, and
        // "-5-10" fails because the leading dash leaves an empty piece. Pieces after the second
        // must still be integers but are ignored.
        private bool TryParseWinBackPeriod(string periodAsString, out DisplayRulePeriod period)
        {
            try
            {
                int[] splitValues = periodAsString
                    .Split('-')
                    .Select(int.Parse)
                    .ToArray();

                period = new DisplayRulePeriod(splitValues[0], splitValues[1]);
                return true;
            }
            catch
            {
                // Satisfies the out contract on failure; the caller's && chain reads period only
                // after a true result.
                period = null!;
                return false;
            }
        }
    }
}
