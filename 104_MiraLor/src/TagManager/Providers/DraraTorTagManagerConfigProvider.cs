/*
 * Turns remote tag values into typed configuration objects for the many feature interfaces this
 * class implements, falling back to a fixed default whenever a key is missing or a value is
 * rejected. Most members pass straight through to the inherited "OrDefault" helpers, which read
 * from the GarnoVia proxy built by the base class. A few members read their own groups of keys,
 * and most of these require every key in the group before building anything. Three injected
 * dependencies steer the choices: the winback status selects which in-app key set is read, the
 * partner provider selects the trial and partner-monetization path, and the promo filter picks one
 * of three personal promo slots. The members shown here keep no cached results, so each call reads
 * the keys again and reflects the tag values at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuareFen.Core.Contracts;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Configuration;
using QuareFen.Logging;
using OfficeSuite.TagManager.Extensions;
using MiraLor.AppMode;
using MiraLor.Controls.Dialogs.GoPremium;
using MiraLor.Controls.Dialogs.PersonalPromo;
using MiraLor.Controls.Dialogs.Trial;
using MiraLor.Controls.Dialogs.Winback;
using MiraLor.Partners;
using MiraLor.RateService;
using MiraLor.TagManager.Providers.ABTests;
using MiraLor.TagManager.Providers.AppLinks;
using MiraLor.TagManager.Providers.BetaUsers;
using MiraLor.TagManager.Providers.Collaboration;
using MiraLor.TagManager.Providers.EmailConsent;
using MiraLor.TagManager.Providers.FallbackPromo;
using MiraLor.TagManager.Providers.GoogleAnalytics;
using MiraLor.TagManager.Providers.GraphMigration;
using MiraLor.TagManager.Providers.HelpCenter;
using MiraLor.TagManager.Providers.InApps;
using MiraLor.TagManager.Providers.LoyaltyPromo;
using MiraLor.TagManager.Providers.MailTranslations;
using MiraLor.TagManager.Providers.MonetizationPlans;
using MiraLor.TagManager.Providers.PartnerMonetization;
using MiraLor.TagManager.Providers.Promotions;
using MiraLor.TagManager.Providers.ProofingOptions;
using MiraLor.TagManager.Providers.PurchaseNotification;
using MiraLor.TagManager.Providers.QuickInvoice;
using MiraLor.TagManager.Providers.RateUs;
using MiraLor.TagManager.Providers.Referral;
using MiraLor.TagManager.Providers.Save;
using MiraLor.TagManager.Providers.StartupLogin;
using MiraLor.TagManager.Providers.SurveyDuringUsage;
using MiraLor.TagManager.Providers.Translation;
using MiraLor.TagManager.Providers.AutoTrial;
using MiraLor.TagManager.Providers.UserResearch;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.TagManager.Providers.WinBack;
using MiraLor.TagManager.Providers.AIAssistant;
using MiraLor.TagManager.Providers.Word;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using OfficeSuite.TagManager.AIAssistant;
using OfficeSuite.TagManager.OneStep;
using OfficeSuite.TagManager.WinBack;

namespace MiraLor.TagManager.Providers;

/// <summary>
/// The primary constructor passes createGarnoVia and dispatcher to the base class. It captures
/// enableViewModeInDebug for GetViewModeConfig and stores the other three dependencies in fields.
/// </summary>
public class DraraTorTagManagerConfigProvider(IPromoFilter promoFilter,
        bool enableViewModeInDebug, 
        Func<Owned<OfficeSuite.TagManager.GarnoVia.Types.ITagManagerProxy>> createGarnoVia,
        IDispatcher dispatcher,
        Func<IWinbackStatus> winbackStatus,
        IPartnerProvider partnerProvider) :
    OfficeSuiteTagManagerConfigProvider(createGarnoVia, dispatcher),
    MiraLor.Controls.Dialogs.GoPremium.GoPremiumConfigProvider.IGoPremiumConfigurationProvider, 
    MiraLor.Controls.Dialogs.Trial.TrialConfigProvider.ITrialConfigurationProvider,
    ITrialConfig,
    IChangeable,
    IViewModeConfigurationProvider,
    ISaveConfigurationProvider,
    IABTestGroup,
    ICelloReferralConfigProvider,
    IRateProductConfigurationProvider,
    IPersonalPromoConfigProvider,
    MiraLor.Controls.Dialogs.MultiplePlans.IMultiplePlansConfigProvider,
    IStartupLoginConfigurationProvider,
    IPersonalPromoAdmission,
    IMailTranslationsConfigurationProvider,
    IGraphMigrationConfigProvider,
    IAutoSaveConfigurationProvider,
    IGoogleAnalyticsConfig,
    IInApps,
    IFeaturedInApp,
    ITranslationConfigProvider,
    IEmailConsentConfigProvider,
    IRateUsConfigurationProvider,
    IAbandonedPurchaseConfigProvider,
    IAppLinksConfigProvider,
    IFireBaseConfig,
    IOfficeSuiteAppsLinksConfigProvider,
    IExportPdfFormatProvider,
    ISurveyDuringUsageConfigurationProvider,
    ICartLinksConfigProvider,
    IStoreRateUsConfigurationProvider,
    IUseOldMonetizationImages,
    IWebCartWaitingConfig,
    IProofingOptionsConfigProvider,
    IOnboardingConfigurationProvider,
    IMsiMigrationCleanupConfigProvider,
    ILoyaltyPromoConfigProvider,
    IHelpCenterConfigProvider,
    IPartnerMonetizationConfigProvider,
    IFallbackOfferConfigProvider,
    IBetaChannelConfigProvider,
    ITempPathConfigProvider,
    IWinbackAdmission,
    IWebPaywallConfigProvider,
    IWordPageLayoutConfigProvider,
    IWinBackConfigurationProvider,
    IAIAssistantConfigProvider,
    IOneStepConfigProvider,
    IFileMenuConfigurationProvider,
    IPromotionsVersionConfigProvider,
    IUserResearchConfigurationProvider,
    IQuickInvoiceConfigProvider,
    IOneOffUpsellConfigProvider,
    ISendDiagnosticLogsConfigProvider,
    ActivationNotifications.IFileNeverOpenedNotificationConfigProvider,
    ActivationNotifications.IFileNeverSavedNotificationConfigProvider,
    ActivationNotifications.IHabitNotificationConfigProvider,
    IMtmSetupProvider,
    IHappyFlowRateUsConfigurationProvider
{
    // Only the promo filter is checked at construction. A null winbackStatus or partnerProvider
    // would surface only when a winback or partner member is first used.
    private readonly IPromoFilter promoFilter = promoFilter ?? throw new ArgumentNullException(nameof(promoFilter));
    // This is a factory rather than a status object, so every IsInWinback read asks for a fresh
    // status.
    private readonly Func<IWinbackStatus> winbackStatus = winbackStatus;
    private readonly IPartnerProvider partnerProvider = partnerProvider;

    public string ABTestGroup => GetGarnoViaAbTestGroupOrDefault();
    public bool UseOldMonetizationImages => GetGarnoViaUseOldMonetizationImagesOrDefault();

    // Every read rebuilds all three personal promo slots and runs them through the promo filter,
    // so the cost matches a full GetPersonalPromoConfig call.
    public bool HasPersonalPromo => GetPersonalPromoConfig().HasPersonalPromo();

    #region Winback

    // A missing key counts as enabled, and a present key gives its own value. An absent key yields
    // true, and a stored false yields false.
    public bool IsWinbackEnabled => !GarnoVia.TryGetBool("winBackIsEnabled", out var enabled) || enabled;

    // Because of the short circuit, the winback status factory is never called when winback is
    // disabled.
    public bool IsInWinback => IsWinbackEnabled && winbackStatus().IsInWinback;

    #endregion

    public bool IsTrialEnabled => GetTrialConfig().IsTrialEnabled;
    // A missing code becomes an empty string rather than null, so callers can test it with
    // string.IsNullOrEmpty.
    public string LowOfferDiscountCode =>
        GarnoVia.TryGetString("lowOfferDiscountCode", out string value) ? value : string.Empty;
    public string HighOfferDiscountCode =>
        GarnoVia.TryGetString("highOfferDiscountCode", out string value) ? value : string.Empty;
    // A missing key turns the offer off.
    public bool OfferEnabled =>
        GarnoVia.TryGetBool("trialWithoutCardOfferEnabled", out bool value) ? value : false;

    public bool UseWebCart => UseWebCartOrDefault();
    public string GetWhatIsNewUrl() => GetWhatIsNewUrlOrDefault();
    public QuickInvoiceConfiguration GetQuickInvoiceConfiguration() => GetQuickInvoiceConfigurationOrDefault();

    public int WebCartTimeoutInMinutes => GetWebCartTimeoutOrDefault();
    public bool GetIsTranslationEnabled() => GetIsTranslationEnabledOrDefault(false);
    public bool GetIsCelloReferralEnabled() => GetIsCelloReferralEnabledOrDefault(false);
    public OfficeSuite.TagManager.Translation.PDFTranslationConfiguration GetPDFTranslationConfiguration() =>
        GetPDFTranslationConfigOrDefault();

    public OfficeSuite.TagManager.GoPremium.GoPremiumConfiguration GetGoPremiumConfig() =>
        GetGoPremiumConfigurationOrDefault(OfficeSuite.TagManager.GoPremium.GoPremiumConfiguration.Default);

    public OfficeSuite.TagManager.SurveyDuringUsage.SurveyDuringUsageConfiguration GetSurveyDuringUsageConfig() =>
        GetSurveyDuringUsageConfigurationOrDefault(OfficeSuite.TagManager.SurveyDuringUsage.SurveyDuringUsageConfiguration.Default);

    public OfficeSuite.TagManager.RateUs.StoreRateUsConfiguration GetStoreRateUsConfig() =>
        GetStoreRateUsConfigurationOrDefault(OfficeSuite.TagManager.RateUs.StoreRateUsConfiguration
            .AmazontStoreDefault);

    public OfficeSuite.TagManager.ViewMode.IViewModeConfiguration GetViewModeConfig()
    {
        // The flag comes from the constructor, so a debug build can switch view mode on regardless
        // of the remote values.
        return GetViewModeConfigOrDefault(enableViewModeInDebug);
    }

    public OfficeSuite.TagManager.Save.ISaveConfiguration GetSaveConfig()
    {
        return GetSaveConfigOrDefault();
    }

    public OfficeSuite.TagManager.ViewMode.IOnboardingConfiguration GetOnboardingConfig()
    {
        return GetOnboardingConfigOrDefault();
    }

    public OfficeSuite.TagManager.RateProduct.RateProductConfiguration GetRateConfig()
    {
        // All four rate-dialog keys must be present. If any one is missing, the fixed store
        // default is returned, even when the others are set.
        if (GarnoVia.TryGetBool("AmazonRateDialogEnabled", out bool RateDialogEnabled) &&
            GarnoVia.TryGetInt("AmazonRateDialogMaxViews", out int RateMaxViews) &&
            GarnoVia.TryGetInt("AmazonRateDialogMinNumberOfLaunches", out int RateMinNumberOfLaunches) &&
            GarnoVia.TryGetInt("AmazonRateDialogMinNumberOfDaysSinceFirstLaunch",
                out int RateMinNumberOfDaysSinceFirstLaunch))
        {
            // The forced version is optional. When it is missing or unreadable, null is passed on,
            // not whatever the failed read left in the out value.
            if (!GarnoVia.TryGetVersion("AmazonRateDialogForcedVersion", out Version forcedVersion))
                forcedVersion = null;
            return new OfficeSuite.TagManager.RateProduct.RateProductConfiguration(RateDialogEnabled, RateMaxViews,
                RateMinNumberOfLaunches, RateMinNumberOfDaysSinceFirstLaunch, forcedVersion);
        }
        else
            return OfficeSuite.TagManager.RateProduct.RateProductConfiguration.AmazonStoreDefault;
    }

    public OfficeSuite.TagManager.PersonalPromo.PersonalPromoConfiguration GetPersonalPromoConfig()
    {
        // Slots 1 to 3 are read independently, so a broken slot becomes Default on its own while
        // the other slots keep their remote values.
        var promoConfigs = new[]
        {
            GetPersonalPromoConfigurationOrDefault(OfficeSuite.TagManager.PersonalPromo.PersonalPromoConfiguration.Default, 1),
            GetPersonalPromoConfigurationOrDefault(OfficeSuite.TagManager.PersonalPromo.PersonalPromoConfiguration.Default, 2),
            GetPersonalPromoConfigurationOrDefault(OfficeSuite.TagManager.PersonalPromo.PersonalPromoConfiguration.Default, 3)
        };
        // The filter chooses among the three slots and uses Default as its fallback when none of
        // them applies.
        return promoFilter.GetCorrespondingConfig(promoConfigs,  OfficeSuite.TagManager.PersonalPromo.PersonalPromoConfiguration.Default);
    }

    public OfficeSuite.TagManager.Trial.TrialConfiguration GetTrialConfig()
    {
        return GetTrialConfigurationCore();
    }

    public OfficeSuite.TagManager.MultiplePlans.MultiplePlansConfiguration GetMultiplePlansConfig() =>
        GetMultiplePlansConfigOrDefault();

    public OfficeSuite.TagManager.RateUs.RateUsConfiguration GetRateUsConfig() => GetRateUsConfigOrDefault();

    // The happy-flow prompt runs on the same remote rate-us configuration.
    public OfficeSuite.TagManager.RateUs.RateUsConfiguration GetHappyFlowRateUsConfig() => GetRateUsConfigOrDefault();

    // With alternatives off, only the primary list is returned. Otherwise Union drops duplicates
    // and keeps first-seen order: primary [a, b, c] with alternatives [c, d] gives [a, b, c, d].
    public IEnumerable<string> InApps()
    {
        OfficeSuite.TagManager.MultiplePlans.MultiplePlansConfiguration multiplePlanConfig =
            GetMultiplePlansConfigOrDefault();

        if (!multiplePlanConfig.EnableAlternativeInApps)
        {
            return multiplePlanConfig.InApps;
        }

        var allInApps = multiplePlanConfig.InApps.Union(multiplePlanConfig.AlternativeInApps).ToList();
        return allInApps;
    }

    public string GetFeaturedInApp()
    {
        // The featured in-app is the first primary entry. First throws when the list is empty, so
        // this depends on the chosen configuration holding at least one in-app.
        return GetMultiplePlansConfigOrDefault().InApps.First();
    }

    public OfficeSuite.TagManager.Collaboration.AutoSaveConfiguration GetAutoSaveConfig() =>
        GetAutoSaveConfigurationOrDefault();

    public OfficeSuite.TagManager.StartupLogin.StartupLoginConfiguration GetStartupLoginConfig() =>
        GetStartupLoginConfigOrDefault();

    public OfficeSuite.TagManager.Mail.MailTranslationsConfiguration GetMailTranslationsConfig() =>
        GetMailTranslationsConfigOrDefault();

    public OfficeSuite.TagManager.Mail.GraphMigrationConfiguration GetGraphMigrationConfig() =>
        GetGraphMigrationConfigOrDefault();

    // The default is handed over as a delegate that takes the production-environment flag. The GA4
    // default object is therefore built by the base helper, not eagerly here.
    public OfficeSuite.TagManager.GoogleAnalytics.GoogleAnalyticsConfiguration GetAnalyticsConfig() =>
        GetAnalyticsConfigOrDefault(() => new GA4DefaultConfigFactory().GetWpfOfficeSuiteDefaultAnalyticsConfig(
            MiraLor.AppConfiguration.IsProductionEnvironment));

    public OfficeSuite.TagManager.PurchaseNotification.AbandonedPurchaseConfiguration GetAbandonedPurchaseConfig()
    {
        // A present key gives its own value, and an absent key gives Default.
        if (GarnoVia.TryGetBool("purchaseNotificationEnabled", out bool enabled))
        {
            return new OfficeSuite.TagManager.PurchaseNotification.AbandonedPurchaseConfiguration(enabled);
        }
        else
        {
            return OfficeSuite.TagManager.PurchaseNotification.AbandonedPurchaseConfiguration.Default;
        }
    }

    public OfficeSuite.TagManager.ProofingOptions.ProofingOptionsConfiguration GetProofingOptionsConfig()
    {
        return GetProofingOptionsConfigOrDefault();
    }

    public string GetExportToWordFormat()
    {
        return GetExportToWordFormatOrDefault();
    }

    public string GetExportToExcelFormat()
    {
        return GetExportToExcelFormatOrDefault();
    }

    public OfficeSuite.TagManager.AppLinks.InAppCartLinksConfig GetInAppCartLinksConfig() =>
        GetCartLinksConfigOrDefault();
    public OfficeSuite.TagManager.AppLinks.WebCartLinksConfig GetWebCartLinksConfig() =>
        GetWebCartLinksConfigOrDefault();
    // No key is read here, so consumable cart links are always the fixed consumables default.
    public OfficeSuite.TagManager.AppLinks.CartLinksConfig GetConsumableCartLinksConfig() =>
        OfficeSuite.TagManager.AppLinks.CartLinksConfig.ConsumablesDefault;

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

    public OfficeSuite.TagManager.MsiMigration.MsiMigrationCleanupConfig GetMigrationCleanupConfig()
    {
        return GetMigrationCleanupConfigOrDefault(OfficeSuite.TagManager.MsiMigration.MsiMigrationCleanupConfig
            .DefaultDraraTor);
    }

    // The "drarator" argument is passed to the base helper, which uses it when it builds the
    // contact support default.
    public string GetContactSupportUrl() => GetContactSupportUrlOrDefault("drarator");

    public OfficeSuite.TagManager.LoyaltyPromo.LoyaltyPromoConfiguration GetLoyaltyPromoConfig()
    {
        // All five keys are required together; if any one is missing, the DraraTor default is
        // returned.
        if(
            GarnoVia.TryGetBool("loyaltyPromoIsEnabled", out bool isEnabled) &&
            GarnoVia.TryGetInt("loyaltyPromoDialogFrequencyDays", out int frequency) &&
            GarnoVia.TryGetInt("loyaltyPromoOldSubscriptionThresholdDays", out int threshold) &&
            GarnoVia.TryGetString("loyaltyPromoUrl", out string url) &&
            GarnoVia.TryGetString("loyaltyPromoDiscountPercentage", out string discount)
        )
        {
            // The five values are passed on unchanged. Range checks such as a positive frequency,
            // if any, happen in the configuration type.
            return new OfficeSuite.TagManager.LoyaltyPromo.LoyaltyPromoConfiguration(isEnabled, frequency, threshold, url, discount);
        }

        return OfficeSuite.TagManager.LoyaltyPromo.LoyaltyPromoConfiguration.DefaultDraraTor;
    }

    public OfficeSuite.TagManager.AutoTrial.OneOffUpsellConfiguration GetOneOffUpsellConfiguration()
    {
        // The switch and the three in-apps are required together; without any of them the upsell
        // stays off. The full-price days are optional.
        if (GarnoVia.TryGetBool("oneOffUpsellIsEnabled", out bool isEnabled) &&
            GarnoVia.TryGetString("oneOffUpsellTrialInApp", out string trialInApp) &&
            GarnoVia.TryGetString("oneOffUpsellOneOffInApp", out string oneOffInApp) &&
            GarnoVia.TryGetString("oneOffUpsellAddOnInApp", out string addOnInApp))
        {
            // A missing full-price days key falls back to the type's DefaultFullPriceDays and does
            // not reject the whole upsell.
            int fullPriceDays = GarnoVia.TryGetInt("oneOffUpsellFullPriceDays", out int days)
                ? days
                : OfficeSuite.TagManager.AutoTrial.OneOffUpsellConfiguration.DefaultFullPriceDays;
            return new OfficeSuite.TagManager.AutoTrial.OneOffUpsellConfiguration(isEnabled, trialInApp, oneOffInApp, addOnInApp, fullPriceDays);
        }

        return OfficeSuite.TagManager.AutoTrial.OneOffUpsellConfiguration.Default;
    }

    public OfficeSuite.TagManager.HelpCenter.HelpCenterConfiguration GetHelpCenterConfig(string languageCode) =>
        GetHelpCenterConfigOrDefault();

    public OfficeSuite.TagManager.PartnerMonetization.PartnerMonetizationWithTrialConfiguration
        GetPartnerMonetizationConfiguration()
    {
        // Every condition must hold, or the partner default is used. The URL is only checked for
        // empty, while the two discount codes must also not be whitespace. The standalone trial
        // check fails unless its enable flag is true.
        if (GarnoVia.TryGetString("partnerUpgradeUrl", out string upgradeUrl) &&
            !string.IsNullOrEmpty(upgradeUrl) &&
            TryGetStandaloneTrialInApp(GarnoVia, out string standaloneTrialInApp) &&
            GarnoVia.TryGetInt("trialRemainingDaysHighSeverityThreshold",
                out int daysRemainingForHighSeverity) &&
            GarnoVia.TryGetInt("trialRemainingDaysNormalSeverityThreshold",
                out int daysRemainingForNormalSeverity) &&
            GarnoVia.TryGetInt("partnerHighDiscountPercent", out int highDiscount) &&
            GarnoVia.TryGetString("partnerHighDiscountCode", out string highDiscountCode) &&
            !string.IsNullOrWhiteSpace(highDiscountCode) &&
            GarnoVia.TryGetInt("partnerNormalDiscountPercent", out int normalDiscount) &&
            GarnoVia.TryGetString("partnerNormalDiscountCode", out string normalDiscountCode) &&
            !string.IsNullOrWhiteSpace(normalDiscountCode))
        {
            return new OfficeSuite.TagManager.PartnerMonetization.PartnerMonetizationWithTrialConfiguration(
                upgradeUrl, standaloneTrialInApp, daysRemainingForHighSeverity, daysRemainingForNormalSeverity,
                highDiscount, highDiscountCode, normalDiscount, normalDiscountCode);
        }

        // When no partner can be provided, the method falls back to None, which maps to the Empty
        // configuration.
        if (!partnerProvider.TryProvide(out PartnerName partner))
            partner = PartnerName.None;
        return GetDefaultPartnerMonetizationConfig(partner);
    }

    public OfficeSuite.TagManager.UserResearch.UserResearchConfiguration GetUserResearchConfig() =>
        GetUserResearchConfigOrDefault();

    public bool GetEnforceBetaChannel() => GetEnforceBetaChannelOrDefault(false);
    public OfficeSuite.TagManager.FileMenu.FileMenuConfiguration GetFileMenuConfiguration() => GetFileMenuConfigurationOrDefault();
    // Keys are built from the slot number, so slot 2 reads personalPromo2IsEnabled,
    // personalPromo2DiscountCode, and so on. All four keys must be present before the days string
    // is parsed.
    private OfficeSuite.TagManager.PersonalPromo.PersonalPromoConfiguration GetPersonalPromoConfigurationOrDefault(
        OfficeSuite.TagManager.PersonalPromo.PersonalPromoConfiguration defaultConfiguration, int configId)
    {
        if (GarnoVia.TryGetBool($"personalPromo{configId}IsEnabled", out bool isEnabled) &&
            GarnoVia.TryGetString($"personalPromo{configId}DiscountCode", out string discountCode) &&
            GarnoVia.TryGetInt($"personalPromo{configId}DiscountPercentage", out int percentage) &&
            GarnoVia.TryGetString($"personalPromo{configId}PromotionalDays", out string promotionalDays))
        {
            // Parsing and construction sit inside the try. A malformed days string is logged and
            // the slot falls back to the default instead of throwing to the caller.
            try
            {
                return new OfficeSuite.TagManager.PersonalPromo.PersonalPromoConfiguration(isEnabled, discountCode,
                    percentage, ParsePromotionalDays(promotionalDays));
            }
            catch (Exception e)
            {
                Log.WriteRelease(nameof(DraraTorTagManagerConfigProvider),
                    $"Failed to download tag manager PersonalPromo configuration. {e}");
            }
        }

        return defaultConfiguration;
    }

    private IEnumerable<int> ParsePromotionalDays(string promotionalDays)
    {
        // The string is split on spaces and commas, empty pieces are dropped, and the numbers are
        // sorted: "7, 3 14" gives [3, 7, 14]. ToList forces int.Parse to run now, so a bad token
        // like "3a" throws inside the caller's try and not later during enumeration.
        return promotionalDays.Split(new[] { " ", "," }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse)
            .OrderBy(x => x).ToList();
    }

    private bool ValidateMultiplePlans(IEnumerable<string> inApps, int minCount)
    {
        // A list passes when it has at least minCount entries and none of them is null or empty.
        // GetConfigInApps can add null entries, and this check rejects them.
        return inApps.Count() >= minCount && !inApps.Any(string.IsNullOrEmpty);
    }

    private OfficeSuite.TagManager.MultiplePlans.MultiplePlansConfiguration GetMultiplePlansConfigOrDefault()
    {
        // The fallback checks IsInWinback again on each call, so winback users get the winback
        // default and other users get the regular default.
        OfficeSuite.TagManager.MultiplePlans.MultiplePlansConfiguration GetDefaultIInAppsFallback()
        {
            return IsInWinback
                ? OfficeSuite.TagManager.MultiplePlans.MultiplePlansConfiguration.WinbackDefault
                : OfficeSuite.TagManager.MultiplePlans.MultiplePlansConfiguration.Default;
        }

        // Without a maximum count, no in-app keys are read at all.
        if (!GarnoVia.TryGetInt("multiplePlansMaxInApps", out int maxInApps))
        {
            return GetDefaultIInAppsFallback();
        }

        // Winback users read a separate primary key set, for example winbackInApp0 instead of
        // multiplePlansInApp0.
        string keyPrefix = GetMultiplePlansInAppKeyPrefix(IsInWinback, false);

        var inApps = GetConfigInApps(GarnoVia, maxInApps, keyPrefix);

        // Fewer than three valid primary in-apps throws away the remote values entirely.
        if (!ValidateMultiplePlans(inApps, 3))
        {
            return GetDefaultIInAppsFallback();
        }

        var alternativeInApps = new List<string>();
        bool enableAlternativeInApps = false;

        // Alternatives are read only when the flag is present and true and a maximum count exists.
        // Otherwise the configuration carries an empty alternative list with the flag off.
        if (GarnoVia.TryGetBool("enableAlternativeInApps", out bool enableAlternative) &&
            enableAlternative &&
            GarnoVia.TryGetInt("multiplePlansMaxAlternativeInApps", out int maxAlternativeInApps))
        {
            string alternativeKeyPrefix = GetMultiplePlansInAppKeyPrefix(IsInWinback, true);

            alternativeInApps = GetConfigInApps(GarnoVia, maxAlternativeInApps, alternativeKeyPrefix);

            // When alternatives are requested but fewer than two are valid, the whole
            // configuration falls back to the default, including the primary list that passed.
            if (ValidateMultiplePlans(alternativeInApps, 2))
            {
                enableAlternativeInApps = true;
            }
            else
            {
                return GetDefaultIInAppsFallback();
            }
        }

        // The discount code is optional. Its read result is ignored, so a missing key still
        // produces a configuration.
        GarnoVia.TryGetString(DiscountCodeConfigParamName, out string discountCodeKey);

        return new OfficeSuite.TagManager.MultiplePlans.MultiplePlansConfiguration(inApps, enableAlternativeInApps,
            alternativeInApps, discountCodeKey);
    }

    // The two flags select one of four key prefixes, and GetConfigInApps appends an index to the
    // chosen prefix.
    private string GetMultiplePlansInAppKeyPrefix(bool isWinback, bool isAlternative)
    {
        if (isWinback)
        {
            return isAlternative ? "winbackAlternativeInApp" : "winbackInApp";
        }

        return isAlternative ? "multiplePlansAlternativeInApp" : "multiplePlansInApp";
    }

    // The loop reads prefix0 through prefix(maxCount - 1). Missing keys are skipped, so the list
    // can be shorter than maxCount, and a count of zero or less yields an empty list.
    private static List<string> GetConfigInApps(OfficeSuite.TagManager.GarnoVia.Types.ITagManagerProxy tagManager, int maxCount,
        string keyPrefix)
    {
        var inApps = new List<string>();

        for (int i = 0; i < maxCount; i++)
        {
            string key = $"{keyPrefix}{i}";

            if (tagManager.TryGetString(key, out string inAppConfig))
            {
                // Only the part before the first '|' is kept: "plan.id|extra" gives "plan.id". A
                // value of "" or "|" has no parts, so FirstOrDefault gives null and null is added
                // to the list.
                string productId = inAppConfig.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries)
                    .FirstOrDefault();
                inApps.Add(productId);
            }
        }

        return inApps;
    }

    private OfficeSuite.TagManager.RateUs.RateUsConfiguration GetRateUsConfigOrDefault()
    {
        // All seven keys must be present, the launch count must be above zero, and the customer
        // type text must name a CustomerType member, with case ignored. Any failure gives Default.
        if (GarnoVia.TryGetBool("rateUsIsEnabled", out bool isEnabled) &&
            GarnoVia.TryGetString("rateUsCustomerType", out string customerType) &&
            GarnoVia.TryGetInt("rateUsDelayDays", out int delayDays) &&
            GarnoVia.TryGetInt("rateUsSurveyVersion", out int surveyVersion) &&
            GarnoVia.TryGetString("rateUsNegativeUrl", out string negativeUrl) &&
            GarnoVia.TryGetString("rateUsPositiveAnonymousUrl", out string anonymousUrl) &&
            GarnoVia.TryGetInt("rateUsProductLaunches", out int productLaunches) &&
            productLaunches > 0 &&
            Enum.TryParse(customerType, ignoreCase: true, out OfficeSuite.TagManager.RateUs.CustomerType customerTypeEnum))
        {
            // The constructor takes surveyVersion before delayDays, which is the reverse of the
            // order they are read above. The review provider is fixed rather than read from a key.
            return new OfficeSuite.TagManager.RateUs.RateUsConfiguration(isEnabled, customerTypeEnum, surveyVersion,
                delayDays, negativeUrl, OfficeSuite.TagManager.RateUs.ReviewProvider.G2, anonymousUrl, productLaunches);
        }

        return OfficeSuite.TagManager.RateUs.RateUsConfiguration.Default;
    }

    // Only None and Dalmeza have defaults. Any other partner throws, so adding a partner needs a
    // case here.
    private OfficeSuite.TagManager.PartnerMonetization.PartnerMonetizationWithTrialConfiguration
        GetDefaultPartnerMonetizationConfig(PartnerName partner) =>
        partner switch
        {
            PartnerName.None =>
                OfficeSuite.TagManager.PartnerMonetization.PartnerMonetizationWithTrialConfiguration.Empty,
            PartnerName.Dalmeza =>
                OfficeSuite.TagManager.PartnerMonetization.PartnerMonetizationWithTrialConfiguration.DalmezaDefault,
            _ => throw new ArgumentOutOfRangeException(nameof(partner), partner,
                $"Custom monetization for '{partner}' is not supported.")
        };

    private OfficeSuite.TagManager.Trial.TrialConfiguration GetTrialConfigurationCore()
    {
        // Partners with custom monetization take their trial in-app from the partner
        // configuration. That path can throw for a partner with no default case.
        if (partnerProvider.ShouldUseCustomMonetization())
        {
            return new OfficeSuite.TagManager.Trial.TrialConfiguration(
                GetPartnerMonetizationConfiguration().TrialInApp);
        }

        // Everyone else gets the trial configuration from the base helper, with Default as the
        // fallback.
        return GetTrialConfigurationOrDefault(OfficeSuite.TagManager.Trial.TrialConfiguration.Default);
    }

    private bool TryGetStandaloneTrialInApp(OfficeSuite.TagManager.GarnoVia.Types.ITagManagerProxy tagManager,
        out string standaloneTrialInApp)
    {
        // This reads the GarnoVia property, not the tagManager argument. On failure the out
        // value is set to empty, so callers never see null.
        if (GarnoVia.TryGetBool("isStandaloneTrialEnabled", out bool isTrialEnabled) &&
            isTrialEnabled &&
            GarnoVia.TryGetString("standaloneTrialInApp", out standaloneTrialInApp) &&
            !string.IsNullOrWhiteSpace(standaloneTrialInApp))
        {
            return true;
        }

        standaloneTrialInApp = string.Empty;
        return false;
    }

    public OfficeSuite.TagManager.FallbackPromo.FallbackOfferConfiguration GetFallbackOfferConfiguration()
    {
        // The DraraTor fallback offer is used when the base helper finds no remote values.
        return GetFallbackOfferConfigurationOrDefault(OfficeSuite.TagManager.FallbackPromo.FallbackOfferConfiguration
            .DefaultDraraTor);
    }

    public bool UsePackageTemp()
    {
        return UsePackageTempOrDefault();
    }
    
    // Default is the fallback when the base helper finds no web paywall values.
    public OfficeSuite.TagManager.AppLinks.WebPaywallConfig GetWebPaywallConfig() =>
        GetWebPaywallConfigOrDefault(OfficeSuite.TagManager.AppLinks.WebPaywallConfig.Default);

    public int GetWordPageLayoutVersion() => GetWordPageLayoutVersionOrDefault();

    public uint GetBrivoViaPromotionsVersion() => GetBrivoViaPromotionsVersionOrDefault();

    // No part holds the tag keys of the AI assistant or of the one-step offer: the desktop defaults.
    public AIAssistantConfiguration AIAssistantConfiguration => AIAssistantConfiguration.DefaultWpf;

    // No key is read here, so every call returns the same default.
    public OneStepConfiguration GetOneStepConfig() => OneStepConfiguration.Default;

    public WinBackConfiguration GetWinBackConfig()
    {
        var tagManager = GarnoVia;
        // Each of the three severity keys is optional. Only the levels that are present end up in
        // the dictionary.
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

        // A custom configuration needs at least one severity and a positive rule count. Otherwise
        // Default is returned.
        if (severities.Any() &&
            tagManager.TryGetInt("winBackDisplayRulesCount", out int displayRulesCount) &&
            displayRulesCount > 0)
        {
            var displayRulesConfigs = new List<DisplayRuleConfig>();
            // These are format templates: index 0 turns the first into winBackDisplayRule0Period.
            string displayRulePeriodSymbol = "winBackDisplayRule{0}Period";
            string displayRuleMaxViewsSymbol = "winBackDisplayRule{0}MaxViews";
            string displayRuleFrequencySymbol = "winBackDisplayRule{0}Frequency";
            string displayRuleMaxViewsPerDaySymbol = "winBackDisplayRule{0}MaxViewsPerDay";
            for (int i = 0; i < displayRulesCount; i++)
            {
                // Each rule needs all five values and a parseable period. A rule that fails is
                // skipped silently, so the list can be shorter than the count, or even empty.
                if (tagManager.TryGetString(string.Format(displayRulePeriodSymbol, i), out string periodAsString) &&
                    TryParseWinBackPeriod(periodAsString, out DisplayRulePeriod period) &&
                    tagManager.TryGetInt(string.Format(displayRuleMaxViewsSymbol, i), out int maxViews) &&
                    tagManager.TryGetInt(string.Format(displayRuleFrequencySymbol, i), out int frequency) &&
                    tagManager.TryGetInt(string.Format(displayRuleMaxViewsPerDaySymbol, i), out int maxViewsPerDay))
                {
                    // The constructor takes maxViewsPerDay before frequency, which is the reverse
                    // of the order they are read above.
                    displayRulesConfigs.Add(new DisplayRuleConfig(period, maxViews, maxViewsPerDay, frequency));
                }
            }

            return new WinBackConfiguration(severities, displayRulesConfigs);
        }

        return WinBackConfiguration.Default;
    }

    private bool TryParseWinBackPeriod(string periodAsString, out DisplayRulePeriod period)
    {
        try
        {
            // The period must look like "start-end": "0-7" gives (0, 7), and "1-2-3" gives (1, 2)
            // because extra parts are ignored.
            int[] splitValues = periodAsString
                .Split('-')
                .Select(int.Parse)
                .ToArray();

            // A single number such as "5" has no second element, so the index throws and is
            // caught. "-1-5" fails because splitting gives an empty first part that int.Parse
            // rejects.
            period = new DisplayRulePeriod(splitValues[0], splitValues[1]);
            return true;
        }
        catch
        {
            // The null-forgiving value only silences the nullable warning. Callers read period
            // only when the method returns true.
            period = null!;
            return false;
        }
    }
}
