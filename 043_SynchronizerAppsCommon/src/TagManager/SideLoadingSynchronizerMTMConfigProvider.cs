/*
 * Serves many monetization, promo, analytics, link and beta-channel configuration interfaces from
 * values read through the inherited tag manager proxy, with fixed fallbacks. Plan data is parsed
 * by the base class's TryGetPlans into a WpfSynchronizerConfiguration, and
 * GetSynchronizerConfiguration, IsTrialEnabled, InApps and GetFeaturedInApp each rebuild it on
 * every call instead of caching it. Some members return fixed values instead of tag manager data,
 * such as HasPersonalPromo, UseOldMonetizationImages, GetPersonalPromoConfig,
 * GetAbandonedPurchaseConfig and GetConsumableCartLinksConfig. Members marked new hide same-named
 * base members, so code that holds this object as the base type reaches the base versions.
 */
using QuareFen.Core.Contracts;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor;
using MiraLor.Controls.Dialogs.PersonalPromo;
using MiraLor.Controls.Dialogs.Trial.TrialConfigProvider;
using MiraLor.TagManager.Providers;
using MiraLor.TagManager.Providers.AppLinks;
using MiraLor.TagManager.Providers.BetaUsers;
using MiraLor.TagManager.Providers.FallbackPromo;
using MiraLor.TagManager.Providers.GoogleAnalytics;
using MiraLor.TagManager.Providers.InApps;
using MiraLor.TagManager.Providers.PurchaseNotification;
using MiraLor.Utils.Analytics;
using OfficeSuite.TagManager;
using OfficeSuite.TagManager.AppLinks;
using OfficeSuite.TagManager.Data.Xml;
using OfficeSuite.TagManager.FallbackPromo;
using OfficeSuite.TagManager.GoogleAnalytics;
using OfficeSuite.TagManager.GarnoVia.Types;
using OfficeSuite.TagManager.PersonalPromo;
using OfficeSuite.TagManager.PurchaseNotification;
using OfficeSuite.TagManager.Synchronizer;
using OfficeSuite.TagManager.Trial;

namespace Synchronizer.Apps.Common.TagManager;

public class SideLoadingSynchronizerMTMConfigProvider(
    Func<Owned<ITagManagerProxy>> createGarnoVia,
    IDispatcher dispatcher)
    : SynchronizerTagManagerConfigProvider(createGarnoVia, dispatcher),
        IWpfSynchronizerConfigProvider,
        IPersonalPromoConfigProvider,
        ITrialConfigurationProvider,
        IInApps,
        IFeaturedInApp,
        IPersonalPromoAdmission,
        IGoogleAnalyticsConfig,
        IAbandonedPurchaseConfigProvider,
        IAppLinksConfigProvider,
        ISynchronizerAppLinksConfigProvider,
        ICartLinksConfigProvider,
        IUseOldMonetizationImages,
        IWebCartWaitingConfig,
        IFallbackOfferConfigProvider,
        IBetaChannelConfigProvider
{
    public bool HasPersonalPromo => false;
    /// <summary>
    /// Each read rebuilds the whole configuration; if plans cannot be read, the value comes from
    /// WpfSynchronizerConfiguration.Default.
    /// </summary>
    public bool IsTrialEnabled => GetSynchronizerConfigurationCore().IsTrialEnabled;
    public bool UseOldMonetizationImages => false;

    public bool UseWebCart => UseWebCartOrDefault();

    public int WebCartTimeoutInMinutes => GetWebCartTimeoutOrDefault();

    public WpfSynchronizerConfiguration GetSynchronizerConfiguration()
    {
        return GetSynchronizerConfigurationCore();
    }

    public string GetContactSupportUrl() => GetContactSupportUrlOrDefault("telrezo");

    public new PersonalPromoConfiguration GetPersonalPromoConfig() => PersonalPromoConfiguration.Default;

    /// <summary>
    /// Adds each plan's yearly id unconditionally, then its monthly id only when it is not blank;
    /// for example, plans (yearly A, monthly empty) and (yearly B, monthly C) give A, B, C.
    /// </summary>
    public new IEnumerable<string> InApps()
    {
        var result = new List<string>();
        var configuration = GetSynchronizerConfigurationCore();

        foreach (var plan in configuration.Plans)
        {
            result.Add(plan.YearlyInApp);
            if (!string.IsNullOrWhiteSpace(plan.MonthlyInApp))
            {
                result.Add(plan.MonthlyInApp);
            }
        }

        return result;
    }

    public new string GetFeaturedInApp()
    {
        var configuration = GetSynchronizerConfigurationCore();
        // The last plan in list order is treated as the top one, and Last throws
        // InvalidOperationException when Plans is empty.
        var maxPlan = configuration.Plans.Last();
        // Falls back to the monthly id only when the yearly id is null or empty.
        return !string.IsNullOrEmpty(maxPlan.YearlyInApp) ? maxPlan.YearlyInApp : maxPlan.MonthlyInApp;
    }

    /// <summary>
    /// The fallback factory receives the production-environment flag, so the default analytics
    /// config can differ between production and other environments.
    /// </summary>
    public new GoogleAnalyticsConfiguration GetAnalyticsConfig() =>
        GetAnalyticsConfigOrDefault(() =>
            new GA4DefaultConfigFactory()
                .GetWpfTelreZoDefaultAnalyticsConfig(MiraLor.AppConfiguration.IsProductionEnvironment));

    public new AbandonedPurchaseConfiguration GetAbandonedPurchaseConfig() => new(false);

    public new InAppCartLinksConfig GetInAppCartLinksConfig() => GetCartLinksConfigOrDefault();

    public new string GetAccountDashboardUrl() => GetAccountDashboardUrlOrDefault();

    public string GetTelreZoPlansUrl() => GetTelreZoPlansUrlOrDefault();

    public string GetTelreZoDownloadUrl() => GetTelreZoDownloadUrlOrDefault();

    public string GetWhatIsNewUrl() => GetWhatIsNewUrlOrDefault();

    public string GetOfficeSuiteDownloadUrl() => GetOfficeSuiteDownloadUrlOrDefault();

    /// <summary>
    /// The enabled flag comes from IsTrialEnabled, which triggers a fresh configuration read.
    /// </summary>
    public new TrialConfiguration GetTrialConfig() => new(IsTrialEnabled, 0);

    public new WebCartLinksConfig GetWebCartLinksConfig() => GetWebCartLinksConfigOrDefault();

    public CartLinksConfig GetConsumableCartLinksConfig() => CartLinksConfig.ConsumablesDefault;

    private WpfSynchronizerConfiguration GetSynchronizerConfigurationCore()
    {
        // If plan parsing fails, the web upgrade and trial keys are never read and the whole
        // default configuration is used instead.
        if (TryGetPlans(GarnoVia, out var plans))
        {
            // The results of these two lookups are ignored, so each flag keeps whatever value its
            // out parameter holds after a failed lookup.
            TryGetWebUpgradeAvailable(GarnoVia, out var webUpgradePlanAvailable);
            GarnoVia.TryGetBool("isTrialEnabled", out bool isTrialEnabled);

            return new WpfSynchronizerConfiguration(webUpgradePlanAvailable, isTrialEnabled, plans);
        }

        return WpfSynchronizerConfiguration.Default;
    }

    public new FallbackOfferConfiguration GetFallbackOfferConfiguration() =>
        GetFallbackOfferConfigurationOrDefault(FallbackOfferConfiguration.DefaultTelreZo);

    /// <summary>
    /// false is the fallback handed to the base lookup when no beta-channel value is configured.
    /// </summary>
    public bool GetEnforceBetaChannel() => GetEnforceBetaChannelOrDefault(false);
}
