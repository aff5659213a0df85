/*
 * Answers the app's many configuration interfaces from one object built on
 * OfficeSuiteTagManagerConfigProvider. Most getters hand off to inherited OrDefault helpers, some
 * return fixed defaults, and the rate dialog and in-app plan list are read here key by key from
 * the inherited GarnoVia tag source. The plan list is parsed by GetUwpMultiInAppsConfig through
 * TryGetInAppData, and InApps, GetFeaturedInApp and the Microsoft Store view all call that method
 * anew on every call, so this class caches none of them. The constructor passes the tag-manager
 * factory and dispatcher to the base and keeps only the view-mode debug flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuareFen.Core.Contracts;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.Controls.Dialogs.GoPremium.GoPremiumConfigProvider;
using MiraLor.RateService;
using MiraLor.TagManager.Providers.ABTests;
using MiraLor.TagManager.Providers.AppLinks;
using MiraLor.TagManager.Providers.Collaboration;
using MiraLor.TagManager.Providers.EmailConsent;
using MiraLor.TagManager.Providers.FallbackPromo;
using MiraLor.TagManager.Providers.GoogleAnalytics;
using MiraLor.TagManager.Providers.GraphMigration;
using MiraLor.TagManager.Providers.HelpCenter;
using MiraLor.TagManager.Providers.InApps;
using MiraLor.TagManager.Providers.LoyaltyPromo;
using MiraLor.TagManager.Providers.MailTranslations;
using MiraLor.TagManager.Providers.ProofingOptions;
using MiraLor.TagManager.Providers.PurchaseNotification;
using MiraLor.TagManager.Providers.Referral;
using MiraLor.TagManager.Providers.RateUs;
using MiraLor.TagManager.Providers.Save;
using MiraLor.TagManager.Providers.SurveyDuringUsage;
using MiraLor.TagManager.Providers.Translation;
using MiraLor.TagManager.Providers.UserResearch;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.TagManager.Providers.Word;
using MiraLor.TagManager.Providers.Promotions;
using MiraLor.TagManager.Providers.QuickInvoice;
using OfficeSuite.TagManager.AppLinks;
using OfficeSuite.TagManager.Collaboration;
using OfficeSuite.TagManager.FallbackPromo;
using OfficeSuite.TagManager.FileMenu;
using OfficeSuite.TagManager.GoogleAnalytics;
using OfficeSuite.TagManager.GoPremium;
using OfficeSuite.TagManager.HelpCenter;
using OfficeSuite.TagManager.LoyaltyPromo;
using OfficeSuite.TagManager.Mail;
using OfficeSuite.TagManager.GarnoVia.Types;
using OfficeSuite.TagManager.ProofingOptions;
using OfficeSuite.TagManager.PurchaseNotification;
using OfficeSuite.TagManager.RateProduct;
using OfficeSuite.TagManager.RateUs;
using OfficeSuite.TagManager.StoreInApp;
using OfficeSuite.TagManager.SurveyDuringUsage;
using OfficeSuite.TagManager.Translation;
using OfficeSuite.TagManager.UserResearch;
using OfficeSuite.TagManager.ViewMode;
using OfficeSuite.TagManager.Save;

namespace MiraLor.TagManager.Providers
{
    public class UwpTagManagerConfigProvider : OfficeSuiteTagManagerConfigProvider,
        IGoPremiumConfigurationProvider,
        IRateProductConfigurationProvider,
        IABTestGroup,
        ICelloReferralConfigProvider,
        IViewModeConfigurationProvider,
        ISaveConfigurationProvider,
        IUwpMultiInAppsConfigProvider,
        IMailTranslationsConfigurationProvider,
        IGraphMigrationConfigProvider,
        IAutoSaveConfigurationProvider,
        IGoogleAnalyticsConfig,
        ITranslationConfigProvider,
        IEmailConsentConfigProvider,
        IRateUsConfigurationProvider,
        IFireBaseConfig,
        IAppLinksConfigProvider,
        IOfficeSuiteAppsLinksConfigProvider,
        IExportPdfFormatProvider,
        ISurveyDuringUsageConfigurationProvider,
        IStoreRateUsConfigurationProvider,
        IAbandonedPurchaseConfigProvider,
        IUseOldMonetizationImages,
        IProofingOptionsConfigProvider,
        IOnboardingConfigurationProvider,
        ILoyaltyPromoConfigProvider,
        IHelpCenterConfigProvider,
        IFallbackOfferConfigProvider,
        ITempPathConfigProvider,
        IWordPageLayoutConfigProvider,
        IPromotionsVersionConfigProvider,
        IFileMenuConfigurationProvider,
        IUserResearchConfigurationProvider,
        IQuickInvoiceConfigProvider,
        IOneStepConfigProvider,
        IInApps,
        IMicrosoftStoreMultiInAppsConfigProvider,
        IHappyFlowRateUsConfigurationProvider,
        ISendDiagnosticLogsConfigProvider,
        IMtmSetupProvider
    {
        // Set once in the constructor and used only to choose the view-mode configuration in
        // GetViewModeConfig.
        private readonly bool enableViewModeInDebug;

        // Only the debug flag is kept here; the tag-manager factory and dispatcher belong to the
        // base, which also supplies GarnoVia and the OrDefault helpers.
        public UwpTagManagerConfigProvider(
            bool enableViewModeInDebug,
            Func<Owned<ITagManagerProxy>> createGarnoVia,
            IDispatcher dispatcher) : base(createGarnoVia, dispatcher)
        {
            this.enableViewModeInDebug = enableViewModeInDebug;
        }

        // Evaluated on every read, not captured at construction.
        public string ABTestGroup => GetGarnoViaAbTestGroupOrDefault();

        public bool UseOldMonetizationImages => false;

        public string GetWhatIsNewUrl()
        {
            return GetWhatIsNewUrlOrDefault();
        }

        public QuickInvoiceConfiguration GetQuickInvoiceConfiguration()
        {
            return GetQuickInvoiceConfigurationOrDefault();
        }

        // The three offer members are fixed: both discount codes are empty strings and
        // OfferEnabled is false, whatever the tags hold.
        public string LowOfferDiscountCode => string.Empty;

        public string HighOfferDiscountCode => string.Empty;

        public bool OfferEnabled => false;

        public bool GetIsTranslationEnabled()
        {
            return GetIsTranslationEnabledOrDefault(false);
        }

        public bool GetIsCelloReferralEnabled()
        {
            return GetIsCelloReferralEnabledOrDefault(false);
        }

        public PDFTranslationConfiguration GetPDFTranslationConfiguration()
        {
            return GetPDFTranslationConfigOrDefault();
        }

        public IViewModeConfiguration GetViewModeConfig()
        {
            // The debug flag is the only constructor value that any getter passes on.
            return GetViewModeConfigOrDefault(enableViewModeInDebug);
        }

        public ISaveConfiguration GetSaveConfig()
        {
            return GetSaveConfigOrDefault();
        }

        public IOnboardingConfiguration GetOnboardingConfig()
        {
            return GetOnboardingConfigOrDefault();
        }

        public GoPremiumConfiguration GetGoPremiumConfig()
        {
            // The GoPremium, survey and store-rating getters each pass their own fallback object
            // to the inherited helper; the survey and store-rating ones are the Microsoft Store
            // variants.
            return GetGoPremiumConfigurationOrDefault(GoPremiumConfiguration.Default);
        }

        public SurveyDuringUsageConfiguration GetSurveyDuringUsageConfig()
        {
            return GetSurveyDuringUsageConfigurationOrDefault(SurveyDuringUsageConfiguration.MicrosoftStoreDefault);
        }

        public StoreRateUsConfiguration GetStoreRateUsConfig()
        {
            return GetStoreRateUsConfigurationOrDefault(StoreRateUsConfiguration.MicrosoftStoreDefault);
        }

        public string GetContactSupportUrl() => GetContactSupportUrlOrDefault("drarator");

        public RateProductConfiguration GetRateConfig()
        {
            // All four rate-dialog tags must parse. The || chain stops at the first failure, so
            // one missing or mistyped key, for example an unparsable
            // MicrosoftStoreRateDialogMaxViews, makes the whole result
            // RateProductConfiguration.MicrosoftStoreDefault, and the later keys are not read.
            if (!GarnoVia.TryGetBool("MicrosoftStoreRateDialogEnabled", out bool rateDialogEnabled) ||
                !GarnoVia.TryGetInt("MicrosoftStoreRateDialogMaxViews", out int rateDialogMaxViews) ||
                !GarnoVia.TryGetInt("MicrosoftStoreRateDialogMinNumberOfLaunches", out int rateDialogMinNumberOfLaunches) ||
                !GarnoVia.TryGetInt("MicrosoftStoreRateDialogMinNumberOfDaysSinceFirstLaunch", out int rateDialogMinNumberOfDaysSinceFirstLaunch))
            {
                return RateProductConfiguration.MicrosoftStoreDefault;
            }

            // The forced version is optional: when it cannot be read, the four remote values above
            // are still used and the version is passed as null.
            if (!GarnoVia.TryGetVersion("MicrosoftStoreRateDialogForcedVersion", out var rateDialogForcedVersion))
            {
                rateDialogForcedVersion = null;
            }

            return new RateProductConfiguration(rateDialogEnabled, rateDialogMaxViews,
                rateDialogMinNumberOfLaunches, rateDialogMinNumberOfDaysSinceFirstLaunch, rateDialogForcedVersion);
        }

        public InAppCartLinksConfig GetCartLinksConfig()
        {
            return GetCartLinksConfigOrDefault();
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

        public IEnumerable<string> InApps()
        {
            UwpMultiInAppsConfiguration uwpMultiInAppsConfig = GetUwpMultiInAppsConfig();
            // Projects the plan list to identifiers only, in slot order; ToList returns a
            // materialized copy rather than a deferred query over the configuration.
            return uwpMultiInAppsConfig.InApps.Select(inAppData => inAppData.InApp).ToList();
        }

        public string GetFeaturedInApp()
        {
            UwpMultiInAppsConfiguration uwpMultiInAppsConfig = GetUwpMultiInAppsConfig();

            // Prefers the first plan typed exactly "Personal", otherwise the first plan of any
            // type; First throws InvalidOperationException when the list is empty, which
            // GetUwpMultiInAppsConfig returns when the remote maximum is 0.
            UwpInAppData featuredInApp = uwpMultiInAppsConfig.InApps
                                             .FirstOrDefault(inAppData => inAppData.Type == "Personal")
                                         ?? uwpMultiInAppsConfig.InApps.First();

            return featuredInApp.InApp;
        }

        /// <summary>
        /// Reads slots "multiplePlansInApp0" up to "multiplePlansInApp{max-1}". The remote list is
        /// used only when every slot parses and there are at most three. For example, max 3 with
        /// slot 1 malformed gives 2 parsed plans, 2 != 3, so the default is returned. Max 4 always
        /// falls back to the default.
        /// </summary>
        // No part holds the tag keys of the one-step offer: the store default.
        public OfficeSuite.TagManager.OneStep.OneStepConfiguration GetOneStepConfig() => OfficeSuite.TagManager.OneStep.OneStepConfiguration.DefaultUwp;

        // Explicit implementation for the store interface: rebuilds the parsed plan list as
        // MicrosoftStoreInAppData, copying identifier, type, highlighted and selected flags one to
        // one.
        MicrosoftStoreMultiInAppsConfiguration IMicrosoftStoreMultiInAppsConfigProvider.GetUwpMultiInAppsConfig() =>
            new(GetUwpMultiInAppsConfig().InApps.Select(inApp => new MicrosoftStoreInAppData(inApp.InApp, inApp.Type, inApp.IsHighlighted, inApp.IsSelected)));

        public UwpMultiInAppsConfiguration GetUwpMultiInAppsConfig()
        {
            // Without a readable multiplePlansMaxInApps tag, the default is returned at once and
            // no slot is read.
            if (GarnoVia.TryGetInt("multiplePlansMaxInApps", out int multiplePlansMaxInApps))
            {
                List<UwpInAppData> inApps = new List<UwpInAppData>();

                for (int i = 0; i < multiplePlansMaxInApps; i++)
                {
                    string inAppParameterName = $"multiplePlansInApp{i}";

                    // A slot counts only if its tag exists and TryGetInAppData accepts it. A
                    // failed slot is skipped, not replaced, so later plans shift up and the count
                    // falls short of the maximum.
                    if (GarnoVia.TryGetString(inAppParameterName, out string inAppDataStr) &&
                        TryGetInAppData(inAppDataStr, out UwpInAppData inAppData))
                    {
                        inApps.Add(inAppData);
                    }
                }

                // Zero is accepted: a maximum of 0 reads no slots and returns an empty list rather
                // than the default, while a negative maximum never equals the count and falls
                // back.
                if (inApps.Count <= 3 && inApps.Count == multiplePlansMaxInApps)
                {
                    return new UwpMultiInAppsConfiguration(inApps);
                }
            }

            return UwpMultiInAppsConfiguration.DefaultOfficeSuite;
        }

        public MailTranslationsConfiguration GetMailTranslationsConfig()
        {
            return GetMailTranslationsConfigOrDefault();
        }

        public GraphMigrationConfiguration GetGraphMigrationConfig()
        {
            return GetGraphMigrationConfigOrDefault();
        }

        public AutoSaveConfiguration GetAutoSaveConfig()
        {
            return AutoSaveConfiguration.Default;
        }

        public GoogleAnalyticsConfiguration GetAnalyticsConfig()
        {
            // The GA4 default is wrapped in a lambda, so a GA4DefaultConfigFactory is created only
            // if and when the inherited helper invokes the delegate.
            return GetAnalyticsConfigOrDefault(() => new Utils.Analytics.GA4DefaultConfigFactory().GetUwpOfficeSuiteDefaultAnalyticsConfig());
        }

        // Like auto-save, abandoned purchase and loyalty promo, both rate-us getters return fixed
        // defaults and consult no tag.
        public RateUsConfiguration GetHappyFlowRateUsConfig() => RateUsConfiguration.OfficeHappyFlowDefault;

        public RateUsConfiguration GetRateUsConfig()
        {
            return RateUsConfiguration.Default;
        }

        public string GetExportToWordFormat()
        {
            return GetExportToWordFormatOrDefault();
        }

        public string GetExportToExcelFormat()
        {
            return GetExportToExcelFormatOrDefault();
        }

        public AbandonedPurchaseConfiguration GetAbandonedPurchaseConfig()
        {
            return AbandonedPurchaseConfiguration.Default;
        }

        public ProofingOptionsConfiguration GetProofingOptionsConfig()
        {
            return GetProofingOptionsConfigOrDefault();
        }

        public LoyaltyPromoConfiguration GetLoyaltyPromoConfig()
        {
            return LoyaltyPromoConfiguration.DefaultDraraTor;
        }

        public HelpCenterConfiguration GetHelpCenterConfig(string languageCode)
        {
            return GetHelpCenterConfigOrDefault();
        }

        public UserResearchConfiguration GetUserResearchConfig()
        {
            return GetUserResearchConfigOrDefault();
        }

        // Parses one slot value: it is trimmed and split on '|', the first token is the plan
        // identifier, and the remaining tokens go to the inherited GetConfigTokenParameters, whose
        // result is queried for "type" and the two flag names.
        private bool TryGetInAppData(string inAppDataStr, out UwpInAppData inAppData)
        {
            // Cleared first so every false return leaves the out value null.
            inAppData = null;
            if (!string.IsNullOrEmpty(inAppDataStr))
            {
                // Split always yields at least one token, so a value with no '|' gives only an
                // identifier, and GetConfigTokenParameters receives an empty sequence.
                string[] inAppDataParams = inAppDataStr.Trim().Split('|');

                if (inAppDataParams.Any())
                {
                    string inAppIdentifier = inAppDataParams.FirstOrDefault();
                    var uwpInAppConfigParams = GetConfigTokenParameters(inAppDataParams.Skip(1));

                    string[] inAppTypes = { "Personal", "Family", "HomeAndBusiness" };
                    // Rejects a blank identifier, as when the value starts with '|', and any type
                    // other than Personal, Family or HomeAndBusiness; Contains on the array
                    // compares case-sensitively, so "personal" fails.
                    if (!string.IsNullOrWhiteSpace(inAppIdentifier) &&
                        uwpInAppConfigParams.TryGetValue("type", out string type) &&
                        inAppTypes.Contains(type))
                    {
                        uwpInAppConfigParams.TryGetValue(IsHighlightedConfigParamName, out string isHighlighted);
                        uwpInAppConfigParams.TryGetValue(IsSelectedConfigParamName, out string isSelected);

                        // A flag is true only for a value equal to "true", ignoring case: "TRUE"
                        // gives true, "yes" gives false, and a missing parameter leaves null,
                        // which also gives false.
                        inAppData = new UwpInAppData(inAppIdentifier, type,
                            string.Equals(isHighlighted, "true", StringComparison.OrdinalIgnoreCase),
                            string.Equals(isSelected, "true", StringComparison.OrdinalIgnoreCase));
                        return true;
                    }
                }
            }

            return false;
        }

        public FallbackOfferConfiguration GetFallbackOfferConfiguration()
        {
            // Passes this product's own fallback-offer object, DefaultDraraTor, to the helper,
            // matching the loyalty promo getter above.
            return GetFallbackOfferConfigurationOrDefault(FallbackOfferConfiguration.DefaultDraraTor);
        }

        public bool UsePackageTemp()
        {
            return UsePackageTempOrDefault();
        }

        public int GetWordPageLayoutVersion()
        {
            return GetWordPageLayoutVersionOrDefault();
        }

        public uint GetBrivoViaPromotionsVersion()
        {
            return GetBrivoViaPromotionsVersionOrDefault();
        }

        public FileMenuConfiguration GetFileMenuConfiguration()
        {
            return GetFileMenuConfigurationOrDefault();
        }
    }
}
