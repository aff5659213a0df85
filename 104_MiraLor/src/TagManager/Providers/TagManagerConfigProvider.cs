/*
 * Turns remote tag-manager values into typed feature settings for subclasses. Each setting is read
 * through one ITagManagerProxy, which is created lazily on first use, and most settings fall back
 * to a default when a required key is missing or fails to parse. Setup variables such as country
 * code, referrer, app mode, beta flag, language, current date and days since first start go into
 * the proxy's data layer. Any written before the proxy exists are cached and replayed when it is
 * created. Two notifiers started in the constructor post date updates through the dispatcher, and
 * writes to a live proxy raise Changed.
 */
using QuareFen;
using QuareFen.Core.Contracts;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Utils;
using QuareFen.Windows;
using QuareFen.Windows.Timing;
using MiraLor.TagManager.Providers.HelpCenter;
using MiraLor.TagManager.Providers.QuickInvoice;
using MiraLor.Utils;
using MiraLor.Utils.FilesConversion;
using OfficeSuite.Localization;
using OfficeSuite.TagManager;
using OfficeSuite.TagManager.AppLinks;
using OfficeSuite.TagManager.Collaboration;
using OfficeSuite.TagManager.Consumables;
using OfficeSuite.TagManager.FallbackPromo;
using OfficeSuite.TagManager.FileMenu;
using OfficeSuite.TagManager.GoogleAnalytics;
using OfficeSuite.TagManager.GoPremium;
using OfficeSuite.TagManager.MsiMigration;
using OfficeSuite.TagManager.GarnoVia.Types;
using OfficeSuite.TagManager.RateUs;
using OfficeSuite.TagManager.Save;
using OfficeSuite.TagManager.StartupLogin;
using OfficeSuite.TagManager.SurveyDuringUsage;
using OfficeSuite.TagManager.TorlatixConsumables;
using OfficeSuite.TagManager.Translation;
using OfficeSuite.TagManager.Trial;
using OfficeSuite.TagManager.UserResearch;
using OfficeSuite.TagManager.ViewMode;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;

namespace MiraLor.TagManager.Providers;

/// <summary>
/// Abstract base: subclasses build their configurations from the protected Get...OrDefault helpers
/// and may override OnTagManagerInitialize. TryGetBool serves ITagManagerBoolProvider and the
/// Update... methods serve ITagManagerSetup.
/// </summary>
public abstract class TagManagerConfigProvider : ITagManagerBoolProvider, IChangeable, IDisposable, ITagManagerSetup
{
    /// <summary>
    /// Invoked once, from CreateTagManager through lazyGarnoVia. The Owned wrapper it returns is
    /// disposed in Dispose.
    /// </summary>
    private readonly Func<Owned<ITagManagerProxy>> createGarnoVia;
    /// <summary>
    /// Set only when updateCurrentDate is true and null otherwise, which is why Dispose uses ?. on
    /// it.
    /// </summary>
    private readonly DateChangedNotifier dateChangedNotifier;
    /// <summary>
    /// Set only when QuarefenRegistries yields a startup date, so it may also be null.
    /// </summary>
    private readonly DayPassedNotifier dayPassedNotifier;
    /// <summary>
    /// IsValueCreated on this field decides whether a setup variable goes straight to the proxy or
    /// into setupVariablesCache.
    /// </summary>
    private readonly Lazy<Owned<ITagManagerProxy>> lazyGarnoVia;
    /// <summary>
    /// Holds setup variables written before the proxy exists. Writing a key again replaces its
    /// earlier value, so each key is replayed once. It is emptied after the replay.
    /// </summary>
    private readonly Dictionary<string, string> setupVariablesCache;
    private readonly bool updateCurrentDate;
    /// <summary>
    /// Used to check that setup writes run on the dispatcher's thread, and to move notifier
    /// callbacks onto that thread.
    /// </summary>
    protected readonly IDispatcher dispatcher;
    /// <summary>
    /// Makes a second Dispose call do nothing.
    /// </summary>
    private bool disposed;
    /// <summary>
    /// Parameter names inside pipe-delimited config strings, matched case-sensitively as keys, for
    /// example "isSelected=true".
    /// </summary>
    protected const string IsHighlightedConfigParamName = "isHighlighted";
    protected const string IsSelectedConfigParamName = "isSelected";
    protected const string DiscountCodeConfigParamName = "discountCode";

    /// <summary>
    /// Every Get... helper reads through this property, so the first call to any of them creates
    /// the proxy and replays the cached setup variables.
    /// </summary>
    protected ITagManagerProxy GarnoVia => lazyGarnoVia.Value.Value;

    public TagManagerConfigProvider(
        Func<Owned<ITagManagerProxy>> createGarnoVia,
        IDispatcher dispatcher,
        bool updateCurrentDate)
    {
        // A null factory throws at once. The dispatcher is stored as given.
        this.createGarnoVia = createGarnoVia ?? throw new ArgumentNullException(nameof(createGarnoVia));
        this.updateCurrentDate = updateCurrentDate;
        this.dispatcher = dispatcher;
        this.setupVariablesCache = new Dictionary<string, string>();
        // Creation is deferred. Until something reads GarnoVia, all setup writes only fill the
        // cache.
        this.lazyGarnoVia = new Lazy<Owned<ITagManagerProxy>>(this.CreateTagManager);

        if (this.updateCurrentDate)
        {
            // The handler is attached before Start, so no date change that fires after Start is
            // missed.
            this.dateChangedNotifier = new DateChangedNotifier(new QuareFen.DateTimeProvider(), new SystemEventsWrapper());
            this.dateChangedNotifier.DateChanged += this.CurrentDateChanged;
            this.dateChangedNotifier.Start();
        }

        QuarefenRegistries quarefenRegistries = new QuarefenRegistries();
        // If no startup date is read, no day-passed notifier exists. Days since first start is
        // then written only once, when the proxy is created.
        if (quarefenRegistries.TryReadStartupDate(out DateTime startupDate))
        {
            this.dayPassedNotifier = new DayPassedNotifier(startupDate, new QuareFen.DateTimeProvider());
            this.dayPassedNotifier.TimePassed += this.DayPassedNotifierTimePassed;
            this.dayPassedNotifier?.Start();
        }
    }

    /// <summary>
    /// Raised when the proxy raises its own Changed and after each setup write to an existing
    /// proxy. Writes that only go into the cache, and the replay during creation, do not raise it.
    /// </summary>
    public event EventHandler? Changed;

    /// <summary>
    /// Standard dispose pattern: managed cleanup runs through Dispose(true), and finalization is
    /// suppressed afterwards.
    /// </summary>
    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Reading GarnoVia creates the proxy if needed. The result comes from the proxy's data layer,
    /// not from the cache, which is already empty by then.
    /// </summary>
    public IEnumerable<KeyValuePair<string, string>> GetSetupVariables() => this.GarnoVia.GetDataLayerVariables();

    /// <summary>
    /// Passes the lookup straight to the proxy, which sets the out value.
    /// </summary>
    public bool TryGetBool(string key, out bool value)
    {
        return this.GarnoVia.TryGetBool(key, out value);
    }

    public NotificationMode GetNotificationMode()
    {
        // first available value is selected!
        if (this.GarnoVia.TryGetBool("webPushEnabled", out bool isWebPushEnabled) && isWebPushEnabled)
        {
            return NotificationMode.WebPush;
        }

        if (this.GarnoVia.TryGetBool("firebaseSubscribeEnabled", out bool isSubscribeEnabled) && isSubscribeEnabled)
        {
            return NotificationMode.Subscribe;
        }

        return NotificationMode.Register;
    }

    /// <summary>
    /// Set the countryCode which is used to detect a country where the apk was installed/run.
    /// It is used to compare with the user's sim and have more information.
    /// </summary>
    public void UpdateCountryCode(string? countryCode)
    {
        // The data-layer key names, spaces included, are used exactly as written here.
        this.UpdateSetupVariableOrCache("country code", countryCode);
    }

    /// <summary>
    /// Set the referrer of the user, from where the user entered the app.
    /// </summary>
    /// <param name="referrer">The referrer.</param>
    public void UpdateReferrer(string? referrer)
    {
        this.UpdateSetupVariableOrCache("referrer", referrer);
    }

    public void UpdateAppMode(bool isPremiumUser)
    {
        // SetupVariables turns the flag into the stored text.
        this.UpdateSetupVariableOrCache("appMode", SetupVariables.GetAppModeVariableValue(isPremiumUser));
    }

    public void UpdateIsBetaUser(bool isBetaUser)
    {
        this.UpdateSetupVariableOrCache("is beta user", SetupVariables.GetIsBetaUserVariableValue(isBetaUser));
    }

    public void UpdateLanguage(string? language)
    {
        this.UpdateSetupVariableOrCache("language", language);
    }

    protected void OnConfigChanged()
    {
        // Handlers run synchronously on the caller's thread, which for setup writes is the
        // dispatcher thread.
        this.Changed?.Invoke(this, EventArgs.Empty);
    }

    protected virtual void Dispose(bool disposing)
    {
        // Checking IsValueCreated avoids creating a proxy only to dispose it. The handler is
        // removed before the proxy is disposed, so a disposed proxy cannot call back. The disposed
        // flag is set even when disposing is false.
        if (!this.disposed)
        {
            if (disposing)
            {
                if (this.lazyGarnoVia.IsValueCreated)
                {
                    this.lazyGarnoVia.Value.Value.Changed -= this.GarnoVia_Changed;
                    this.lazyGarnoVia.Value.Dispose();
                }

                this.dateChangedNotifier?.Dispose();
                this.dayPassedNotifier?.Dispose();
            }

            this.disposed = true;
        }
    }

    /// <summary>
    /// Receives the new proxy before the cached variables are replayed. Overrides must use this
    /// parameter: reading GarnoVia here would re-enter the Lazy factory, and Lazy throws
    /// InvalidOperationException on recursive access.
    /// </summary>
    protected virtual void OnTagManagerInitialize(ITagManagerProxy tagManagerProxy)
    {
    }

    /// <summary>
    /// Runs once, on first access to GarnoVia. The order matters: the subclass hook sees the
    /// proxy first, then the cached setup variables are replayed, then the date variables are
    /// written. Changed is subscribed last, so none of these startup writes raise Changed.
    /// </summary>
    private Owned<ITagManagerProxy> CreateTagManager()
    {
        // This runs inside the Lazy factory, so owned.Value is used throughout instead of the
        // GarnoVia property.
        Owned<ITagManagerProxy> owned = this.createGarnoVia();
        this.OnTagManagerInitialize(owned.Value);
        // Cached values are written directly to the proxy. Each key appears once because the cache
        // is keyed by name.
        foreach (KeyValuePair<string, string?> keyValuePair in this.setupVariablesCache)
        {
            owned.Value.UpdateDataLayerVariable(keyValuePair.Key, keyValuePair.Value);
        }

        this.setupVariablesCache.Clear();

        // The current date is written only when date tracking is on. Days since first start is
        // written every time a proxy is created.
        if (this.updateCurrentDate)
        {
            this.UpdateCurrentDateVariable(owned.Value);
        }

        this.UpdateDaysSinceFirstStartVariable(owned.Value);

        owned.Value.Changed += this.GarnoVia_Changed;
        return owned;
    }

    protected ViewModeConfiguration GetViewModeConfigOrDefault(bool enableViewModeInDebug)
    {
        ViewModeConfiguration viewModeConfiguration;
        // With enableViewModeInDebug true outside production, view mode is on even when the
        // enableViewMode key is missing. In production only the key decides.
        bool enableInDebug = enableViewModeInDebug && !AppConfiguration.IsProductionEnvironment;
        // The sign-in flags are only read when enableViewMode is present or view mode is enabled
        // for a non-production build. Any of them that is missing stays false through its out
        // parameter.
        if (this.GarnoVia.TryGetBool("enableViewMode", out bool enableViewMode) || enableInDebug)
        {
            this.GarnoVia.TryGetBool("signInToEdit", out bool signInToEditEnabled);
            this.GarnoVia.TryGetBool("isSignInToEditDialogEnabled", out bool isSignInToEditDialogEnabled);
            this.GarnoVia.TryGetBool("isSignInToEditImprovementsEnabled", out bool isSignInToEditImprovementsEnabled);
            // If enableViewMode is present but false and enableInDebug is false, the result is a
            // configuration with view mode off that still carries the sign-in flags, not Default.
            viewModeConfiguration = new ViewModeConfiguration(enableViewMode || enableInDebug, signInToEditEnabled, isSignInToEditDialogEnabled, isSignInToEditImprovementsEnabled);
        }
        else
        {
            viewModeConfiguration = ViewModeConfiguration.Default;
        }
        return viewModeConfiguration;
    }

    protected SaveConfiguration GetSaveConfigOrDefault()
    {
        // A missing key leaves the flag false.
        this.GarnoVia.TryGetBool("IsSaveWithWatermarkEnabled", out bool isSaveWithWatermarkEnabled);
        return new SaveConfiguration(isSaveWithWatermarkEnabled);
    }

    protected OnboardingConfiguration GetOnboardingConfigOrDefault()
    {
        OnboardingConfiguration onboardingConfiguration;
        // Both showOnboarding and isOnboardingClosable must be present. showPaywallActivate is
        // optional and falls back to false.
        if (this.GarnoVia.TryGetBool("showOnboarding", out bool showOnboarding) && this.GarnoVia.TryGetBool("isOnboardingClosable", out bool isOnboardingClosable))
        {
            if (!this.GarnoVia.TryGetBool("showPaywallActivate", out bool showPaywallActivate))
            {
                showPaywallActivate = false;
            }
            onboardingConfiguration = new OnboardingConfiguration(showOnboarding, isOnboardingClosable, showPaywallActivate);
        }
        else
        {
            onboardingConfiguration = OnboardingConfiguration.Default;
        }
        return onboardingConfiguration;
    }

    [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
    protected string GetGarnoViaAbTestGroupOrDefault()
    {
        // Returns an empty string when the key is missing.
        if (this.GarnoVia.TryGetString("abTestGroup", out string? abTestGroup))
        {
            return abTestGroup;
        }

        return string.Empty;
    }

    [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
    protected bool GetGarnoViaUseOldMonetizationImagesOrDefault()
    {
        if (this.GarnoVia.TryGetBool("UseOldMonetizationImages", out bool useOldMonetizationImages))
        {
            return useOldMonetizationImages;
        }

        return false;
    }

    protected string GetWhatIsNewUrlOrDefault()
    {
        // Only a trimmed, absolute http or https URL is accepted. A relative path or any other
        // scheme yields the empty string.
        if (this.TryGetHttpUrl("whatIsNewUrl", out string? url))
        {
            return url;
        }

        return string.Empty;
    }

    protected QuickInvoiceConfiguration GetQuickInvoiceConfigurationOrDefault()
    {
        // Both keys are required. When isEnabled is present but false, a configuration is still
        // built with it.
        if (this.GarnoVia.TryGetBool("quickInvoicePromoIsEnabled", out bool isEnabled) &&
            this.TryGetHttpUrl("quickInvoicePromoUrl", out string? defaultUrl))
        {
            return new QuickInvoiceConfiguration(isEnabled, defaultUrl);
        }

        return QuickInvoiceConfiguration.Default;
    }

    protected FallbackOfferConfiguration GetFallbackOfferConfigurationOrDefault(
        FallbackOfferConfiguration defaultConfig)
    {
        // All four keys are required, and fallbackInApp must not be blank; whitespace-only text
        // also falls back to the caller's default.
        if (this.GarnoVia.TryGetBool("isFallbackOfferEnabled", out bool isFallbackOfferEnabled)
            && this.GarnoVia.TryGetInt("installedDateThreshold", out int installedDateThreshold)
            && this.GarnoVia.TryGetInt("lastSeenDateThreshold", out int lastSeenDateThreshold)
            && this.GarnoVia.TryGetString("fallbackInApp", out string? fallbackInApp)
            && !string.IsNullOrWhiteSpace(fallbackInApp))
        {
            return new FallbackOfferConfiguration(
                isFallbackOfferEnabled,
                installedDateThreshold,
                lastSeenDateThreshold,
                fallbackInApp);
        }

        return defaultConfig;
    }

    protected InAppCartLinksConfig GetCartLinksConfigOrDefault()
    {
        // The language code is read first so that the default configuration uses it as well.
        string languageCode = FourLetterLanguageProvider.Instance.Code;
        if (this.GarnoVia.TryGetString("cartUrl", out string? cartUrl)
            && this.GarnoVia.TryGetString("cartRedirect", out string? elranexCartRedirectUrl))
        {
            // If no separate plan-upgrade URL is set, the main cart URL is used for it.
            if (!this.GarnoVia.TryGetString("cartUrlForPlanUpgrade", out string? cartUrlForPlanUpgrade))
            {
                cartUrlForPlanUpgrade = cartUrl;
            }

            return new InAppCartLinksConfig(cartUrl, cartUrlForPlanUpgrade, elranexCartRedirectUrl, languageCode);
        }

        return InAppCartLinksConfig.GetDefault(languageCode);
    }

    protected WebCartLinksConfig GetWebCartLinksConfigOrDefault()
    {
        string languageCode = FourLetterLanguageProvider.Instance.Code;
        WebCartLinksConfig webCartDefaultConfig = WebCartLinksConfig.GetDefault(languageCode);
        // A blank webCartVersion counts as missing. Three cases follow: with a webCartUrl, the
        // version is the tag's or the default's; without a URL but with a version, the default
        // links get that version; with neither, the plain default is returned.
        string? cartVersion = this.GarnoVia.TryGetString("webCartVersion", out string? tagValue) && !string.IsNullOrWhiteSpace(tagValue)
            ? tagValue.Trim()
            : null;

        if (this.GarnoVia.TryGetString("webCartUrl", out string? cartUrl))
        {
            if (!this.GarnoVia.TryGetString("webCartUrlForPlanUpgrade", out string? cartUrlForPlanUpgrade))
            {
                cartUrlForPlanUpgrade = cartUrl;
            }

            return new WebCartLinksConfig(
                cartUrl,
                cartUrlForPlanUpgrade,
                languageCode,
                cartVersion ?? webCartDefaultConfig.CartVersion);
        }

        if (cartVersion is null)
        {
            return webCartDefaultConfig;
        }

        return WebCartLinksConfig.GetDefault(languageCode, cartVersion);
    }

    protected TrialConfiguration GetTrialConfigurationOrDefault(TrialConfiguration defaultConfiguration)
    {
        // Both keys are required. The standalone trial is always set to disabled with an empty
        // value, while the trial without card is looked up separately, using the caller default's
        // own sub-configuration.
        if (this.GarnoVia.TryGetBool("trialIsEnabled_TrueOrFalse", out bool isTrialEnabled)
            && this.GarnoVia.TryGetInt("trialStartFirstDisplay_MinutesAfterStartUp", out int trialStartDisplayInMinutes))
        {
            return new TrialConfiguration(isTrialEnabled, trialStartDisplayInMinutes, new StandaloneTrial(false, string.Empty),
                GetTrialWithoutCardConfigurationOrDefault(defaultConfiguration.TrialWithoutCardConfig));
        }

        return defaultConfiguration;
    }

    /// <summary>
    /// The trial without a payment card: whether it is offered and the in-app it starts; the
    /// default unless both are set.
    /// </summary>
    protected TrialWithoutCardConfiguration GetTrialWithoutCardConfigurationOrDefault(TrialWithoutCardConfiguration defaultConfiguration)
    {
        // Both keys must be present. The isEnabled value may be false.
        if (this.GarnoVia.TryGetBool("trialWithoutCardIsEnabled_TrueOrFalse", out bool isEnabled)
            && this.GarnoVia.TryGetString("trialWithoutCardInApp", out string? inApp))
        {
            return new TrialWithoutCardConfiguration(isEnabled, inApp);
        }

        return defaultConfiguration;
    }

    /// <summary>
    /// The OCR (Torlatix) consumable packs: whether they are sold, and the packs
    /// "torlatixConsumablesInApp0" up to the count in "torlatixConsumablesMaxInApps", each written
    /// "inApp|isSelected=true|isHighlighted=true" (a missing flag is false). The default unless
    /// every pack reads.
    /// </summary>
    protected TorlatixConsumablesConfiguration GetTorlatixConsumablesConfig(TorlatixConsumablesConfiguration defaultConfiguration)
    {
        if (!this.GarnoVia.TryGetBool("torlatixConsumablesIsEnabled_TrueOrFalse", out bool isEnabled)
            || !this.GarnoVia.TryGetInt("torlatixConsumablesMaxInApps", out int maxInApps))
        {
            return defaultConfiguration;
        }

        var consumables = new List<ConsumableConfig>();
        // If maxInApps is zero or negative, the loop is skipped and an enabled-or-disabled
        // configuration with an empty pack list is returned. One missing or unnamed pack rejects
        // the whole set.
        for (int i = 0; i < maxInApps; i++)
        {
            if (!this.GarnoVia.TryGetString($"torlatixConsumablesInApp{i}", out string? consumable))
            {
                return defaultConfiguration;
            }

            // Split always returns at least one element, so tokens[0], the in-app name, can be
            // indexed safely even for an empty string.
            string[] tokens = GetConfigTokens(consumable);
            if (string.IsNullOrWhiteSpace(tokens[0]))
            {
                return defaultConfiguration;
            }

            // Flags are compared ignoring case. For example "pack|isSelected=TRUE" yields selected
            // true and highlighted false, and "IsSelected=true" is not found because key lookup is
            // case-sensitive.
            IReadOnlyDictionary<string, string> parameters = GetConfigTokenParameters(tokens.Skip(1));
            parameters.TryGetValue(IsSelectedConfigParamName, out string? isSelected);
            parameters.TryGetValue(IsHighlightedConfigParamName, out string? isHighlighted);
            consumables.Add(new ConsumableConfig(tokens[0],
                string.Equals(isSelected, "true", StringComparison.OrdinalIgnoreCase),
                string.Equals(isHighlighted, "true", StringComparison.OrdinalIgnoreCase)));
        }

        return new TorlatixConsumablesConfiguration(isEnabled, consumables);
    }

    protected GoPremiumConfiguration GetGoPremiumConfigurationOrDefault(GoPremiumConfiguration defaultConfiguration)
    {
        // The enabled flag, the frequency in minutes and the view count must all be present.
        if (this.GarnoVia.TryGetBool("goPremiumDisplayDialogVariable", out bool isEnabled)
            && this.GarnoVia.TryGetInt("goPremiumFrequencyVariable_InMinutes", out int goPremiumFrequency)
            && this.GarnoVia.TryGetInt("goPremiumViewsVariable", out int goPremiumViews))
        {
            return new GoPremiumConfiguration(
                isEnabled,
                goPremiumFrequency,
                goPremiumViews);
        }

        return defaultConfiguration;
    }

    protected SurveyDuringUsageConfiguration GetSurveyDuringUsageConfigurationOrDefault(
        SurveyDuringUsageConfiguration defaultConfiguration)
    {
        // All nine keys must be present. Counts and the version must parse as unsigned integers.
        if (this.GarnoVia.TryGetBool("surveyDuringUsageIsEnabled", out bool isEnabled)
            && this.GarnoVia.TryGetUInt("surveyDuringUsageMinNumberOfLaunches", out uint minNumberOfLaunches)
            && this.GarnoVia.TryGetUInt("surveyDuringUsageMinNumberOfDaysSinceFirstLaunch", out uint minNumberOfDaysSinceFirstLaunch)
            && this.GarnoVia.TryGetString("surveyDuringUsagePremiumLink", out string? premiumLink)
            && this.GarnoVia.TryGetString("surveyDuringUsageFreeLink", out string? freeLink)
            && this.GarnoVia.TryGetUInt("surveyDuringUsageMaxCloseClickCount", out uint maxCloseClickCount)
            && this.GarnoVia.TryGetUInt("surveyDuringUsageCloseClickTimeoutInDays", out uint closeClickTimeoutInDays)
            && this.GarnoVia.TryGetUInt("surveyDuringUsageVersion", out uint version)
            && this.GarnoVia.TryGetBool("surveyDuringUsageForceSurvey", out bool forceSurvey))
        {
            return new SurveyDuringUsageConfiguration(
                isEnabled,
                minNumberOfLaunches,
                minNumberOfDaysSinceFirstLaunch,
                premiumLink,
                freeLink,
                maxCloseClickCount,
                closeClickTimeoutInDays,
                version,
                forceSurvey);
        }

        return defaultConfiguration;
    }

    protected StoreRateUsConfiguration GetStoreRateUsConfigurationOrDefault(StoreRateUsConfiguration defaultConfiguration)
    {
        // productLaunches must also be positive. The forced version is optional and becomes null
        // when missing.
        if (this.GarnoVia.TryGetBool("storeRateUsIsEnabled", out bool isEnabled)
            && this.GarnoVia.TryGetString("storeRateUsCustomerType", out string? customerTypeText)
            && this.GarnoVia.TryGetInt("storeRateUsDelayDays", out int delayDays)
            && this.GarnoVia.TryGetString("storeRateUsNegativeUrl", out string? negativeUrl)
            && this.GarnoVia.TryGetInt("storeRateUsProductLaunches", out int productLaunches)
            && productLaunches > 0)
        {
            if (!this.GarnoVia.TryGetVersion("storeRateUsRateForcedVersion", out Version? forcedSpecificVersion))
            {
                forcedSpecificVersion = null;
            }

            // The customer type is parsed ignoring case. If it does not parse, the default is
            // returned even though the other keys read.
            if (Enum.TryParse(customerTypeText, ignoreCase: true, out OfficeSuite.TagManager.RateUs.CustomerType customerType))
            {
                return new StoreRateUsConfiguration(
                    isEnabled,
                    customerType,
                    forcedSpecificVersion,
                    delayDays,
                    negativeUrl,
                    productLaunches);
            }
        }

        return defaultConfiguration;
    }

    [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
    protected string GetAccountDashboardUrlOrDefault()
    {
        // Any {0} placeholder in the tag value is replaced with the web language code.
        string languageCode = this.GetWebSupportedLanguageCode();
        if (this.GarnoVia.TryGetString("accountDashboardUrl", out string? url))
        {
            return string.Format(url, languageCode);
        }

        return "https://accounts.vendor.example/" + languageCode;
    }

    protected string GetContactSupportUrlOrDefault(string product)
    {
        // Returns the tag value when present, otherwise the help-center default.
        if (this.GarnoVia.TryGetString("contactSupportUrl", out string? supportUrl))
        {
            return supportUrl;
        }

        return DraraTorHelpCenterConfiguration.DefaultContactSupportUrl;
    }

    [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
    protected string GetTelreZoDownloadUrlOrDefault()
    {
        // The tag value is returned as is, without the http/https check that TryGetHttpUrl
        // applies.
        if (this.GarnoVia.TryGetString("telreZoDownloadUrl", out string? url))
        {
            return url;
        }

        return "https://vendor.example/drive/download";
    }

    protected UserResearchConfiguration GetUserResearchConfigOrDefault()
    {
        // All five keys must be present, or the shared default is returned.
        if (this.GarnoVia.TryGetBool("userResearchIsEnabled", out bool isEnabled)
            && this.GarnoVia.TryGetInt("userResearchVersion", out int version)
            && this.GarnoVia.TryGetInt("userResearchDelayInDays", out int delayInDays)
            && this.GarnoVia.TryGetString("userResearchInviteUrl", out string? inviteUrl)
            && this.GarnoVia.TryGetInt("userResearchLaunches", out int launches))
        {
            return new UserResearchConfiguration(
                isEnabled,
                version,
                delayInDays,
                inviteUrl,
                launches);
        }

        return UserResearchConfiguration.Default;
    }

    protected IReadOnlyDictionary<string, string> GetConfigTokenParameters(IEnumerable<string> tokens)
    {
        // Keys must not repeat: Dictionary.Add throws ArgumentException on a second token with the
        // same key. A token with no '=' or with more than one, such as "a=b=c", is ignored.
        Dictionary<string, string> paramsDict = new Dictionary<string, string>();
        foreach (string token in tokens)
        {
            var keyValuePair = token.Split(new[] { '=' });
            if (keyValuePair.Length == 2)
            {
                paramsDict.Add(keyValuePair[0], keyValuePair[1]);
            }
        }

        return paramsDict;
    }

    protected string[] GetConfigTokens(string configString)
    {
        // Only the whole string is trimmed. " a | b " becomes "a " and " b", so each token keeps
        // its inner spaces.
        configString = configString.Trim();
        return configString.Split(new[] { '|' });
    }

    /// <summary>
    /// Works on the proxy passed in rather than GarnoVia. With pattern "item{0}" and count 3 it
    /// reads item0, item1 and item2. Missing or unparsable entries are skipped instead of rejecting
    /// the whole list.
    /// </summary>
    protected List<T> GetCollectionConfigs<T>(
        ITagManagerProxy tagManager, string configKeyPattern, int count, TryParseConfigDelegate<T> tryParseConfigString)
    {
        var result = new List<T>();
        for (int i = 0; i < count; ++i)
        {
            var configKey = string.Format(configKeyPattern, i);
            if (tagManager.TryGetString(configKey, out string? configString)
                && tryParseConfigString(configString, out T? parsedConfig))
            {
                result.Add(parsedConfig);
            }
        }

        return result;
    }

    protected AutoSaveConfiguration GetAutoSaveConfigurationOrDefault()
    {
        // A present key, true or false, builds a configuration. Only a missing key gives Default.
        if (this.GarnoVia.TryGetBool("autoSaveEnabled", out bool isEnabled))
        {
            return new AutoSaveConfiguration(isEnabled);
        }

        return AutoSaveConfiguration.Default;
    }

    protected string GetExportToWordFormatOrDefault()
    {
        // Enum.TryParse alone would also accept numeric text. IsNameDefined limits the value to a
        // real member name. The tag's own spelling is returned, so "docx" comes back as "docx".
        if (this.GarnoVia.TryGetString("exportPdfToWordFormat", out string? formatValue)
            && Enum.TryParse(formatValue, ignoreCase: true, out PDFExportFormat format)
            && EnumUtils.IsNameDefined(typeof(PDFExportFormat), formatValue, StringComparison.OrdinalIgnoreCase))
        {
            return formatValue;
        }

        return PDFExportFormat.DOCX.ToString();
    }

    protected string GetExportToExcelFormatOrDefault()
    {
        // Same checks as the Word format, with XLSX as the fallback.
        if (this.GarnoVia.TryGetString("exportPdfToExcelFormat", out string? formatValue)
            && Enum.TryParse(formatValue, ignoreCase: true, out PDFExportFormat format)
            && EnumUtils.IsNameDefined(typeof(PDFExportFormat), formatValue, StringComparison.OrdinalIgnoreCase))
        {
            return formatValue;
        }

        return PDFExportFormat.XLSX.ToString();
    }

    /// <summary>
    /// The default is a factory, so it is built only when one of the two GA4 keys is missing.
    /// </summary>
    protected GoogleAnalyticsConfiguration GetAnalyticsConfigOrDefault(Func<GoogleAnalyticsConfiguration> defaultConfig)
    {
        GoogleAnalyticsConfiguration googleAnalyticsConfiguration;

        if (this.GarnoVia.TryGetString("ga4MeasurementID", out string? ga4MeasurementID)
            && this.GarnoVia.TryGetString("ga4ApiSecret", out string? ga4ApiSecret))
        {
            googleAnalyticsConfiguration = new GoogleAnalyticsConfiguration(ga4MeasurementID, ga4ApiSecret);
        }
        else
        {
            googleAnalyticsConfiguration = defaultConfig();
        }

        return googleAnalyticsConfiguration;
    }

    protected StartupLoginConfiguration GetStartupLoginConfigOrDefault()
    {
        // All three keys must be present, or Default is returned.
        if (this.GarnoVia.TryGetBool("startupLoginIsEnabled", out bool isEnabled)
            && this.GarnoVia.TryGetInt("startupLoginMaxViews", out int maxViews)
            && this.GarnoVia.TryGetInt("startupLoginFrequency", out int frequency))
        {
            return new StartupLoginConfiguration(isEnabled, maxViews, frequency);
        }

        return StartupLoginConfiguration.Default;
    }

    protected string GetWebSupportedLanguageCode()
    {
        // Takes the first two letters in lower case and maps cs and pl to en, ja to jp and zh to
        // cn. All other codes pass through.
        string languageCode = FourLetterLanguageProvider.Instance.Code.Substring(0, 2).ToLower();
        if (languageCode == "cs" || languageCode == "pl")
        {
            return "en";
        }

        if (languageCode == "ja")
        {
            return "jp";
        }

        if (languageCode == "zh")
        {
            return "cn";
        }

        return languageCode;
    }

    protected bool GetIsTranslationEnabledOrDefault(bool defaultValue = false)
    {
        // Shares the isTranslationEnabled key with GetPDFTranslationConfigOrDefault.
        if (this.GarnoVia.TryGetBool("isTranslationEnabled", out bool isEnabled))
        {
            return isEnabled;
        }

        return defaultValue;
    }

    protected bool GetIsCelloReferralEnabledOrDefault(bool defaultValue = false)
    {
        if (this.GarnoVia.TryGetBool("isCelloReferralEnabled", out bool isEnabled))
        {
            return isEnabled;
        }

        return defaultValue;
    }

    protected PDFTranslationConfiguration GetPDFTranslationConfigOrDefault()
    {
        // Translation must be enabled, with false as the default. The file size limit is stored as
        // text and must parse as a long, for example "5000". If any step fails, Default is
        // returned.
        if (this.GetIsTranslationEnabledOrDefault()
            && this.GarnoVia.TryGetInt("pagesCountLimit", out int pagesCountLimit)
            && this.GarnoVia.TryGetString("fileSizeLimit", out string? fileSizeLimit)
            && long.TryParse(fileSizeLimit, out long fileSizeLimitAsLong))
        {
            return new PDFTranslationConfiguration(fileSizeLimitAsLong, pagesCountLimit);
        }

        return PDFTranslationConfiguration.Default;
    }

    protected bool GetBooleanParameter(IReadOnlyDictionary<string, string> parameters, string parameterName)
    {
        // True only when the parameter is present and equals "true" ignoring case.
        return parameters.TryGetValue(parameterName, out string? value)
               && string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
    }

    protected bool UseWebCartOrDefault()
    {
        if (this.GarnoVia.TryGetBool("useWebCart", out bool useWebCart))
        {
            return useWebCart;
        }

        // The default here is false.
        return default;
    }

    protected int GetWebCartTimeoutOrDefault()
    {
        if (this.GarnoVia.TryGetInt("webCartTimeoutInMinutes", out int timeoutInMinutes))
        {
            return timeoutInMinutes;
        }

        // Falls back to 15 minutes.
        return 15;
    }

    protected uint GetBrivoViaPromotionsVersionOrDefault()
    {
        if (this.GarnoVia.TryGetUInt("brivoViaPromotionsVersion", out uint version))
        {
            return version;
        }

        // Falls back to 0.
        return default;
    }

    protected int GetWordPageLayoutVersionOrDefault()
    {
        if (this.GarnoVia.TryGetInt("wordPageLayoutVersion", out int wordPageLayoutVersion))
        {
            return wordPageLayoutVersion;
        }

        // Falls back to layout version 1.
        return 1;
    }

    protected MsiMigrationCleanupConfig GetMigrationCleanupConfigOrDefault(MsiMigrationCleanupConfig defaultConfig)
    {
        // All four keys must be present, or the caller's default is returned.
        if (this.GarnoVia.TryGetInt("MsiMigrationCleanupDialogFrequencyInMinutes", out int cleanupDialogFrequencyInMinutes)
            && this.GarnoVia.TryGetInt("MsiMigrationCleanupDialogMaxViews", out int cleanupDialogMaxViews)
            && this.GarnoVia.TryGetInt("MsiMigrationWelcomeStepMaxViews", out int welcomeDialogMaxViews)
            && this.GarnoVia.TryGetString("MsiMigrationAnimationUrl", out string? animationUrl))
        {
            return new MsiMigrationCleanupConfig(cleanupDialogFrequencyInMinutes, cleanupDialogMaxViews, welcomeDialogMaxViews, animationUrl);
        }

        return defaultConfig;
    }

    protected bool GetEnforceBetaChannelOrDefault(bool defaultValue)
    {
        // A present key wins over the caller's default.
        if (this.GarnoVia.TryGetBool("enforceBetaChannel", out bool enforceBetaChannelMsTm))
        {
            return enforceBetaChannelMsTm;
        }

        return defaultValue;
    }

    [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
    protected bool IsInAppFeedbackRecorderEnabledOrDefault()
    {
        // False when the key is missing or false.
        return this.GarnoVia.TryGetBool("inAppFeedbackRecorderEnabled", out bool enabled) && enabled;
    }

    [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
    protected bool ShowFeedbackPopOverOrDefault()
    {
        // False when the key is missing or false.
        return this.GarnoVia.TryGetBool("showFeedbackPopOver", out bool showFeedbackPopOver) && showFeedbackPopOver;
    }

    protected bool UsePackageTempOrDefault()
    {
        if (this.GarnoVia.TryGetBool("usePackageTemp", out bool usePackageTemp))
        {
            return usePackageTemp;
        }

        // The default here is false.
        return default;
    }

    protected WebPaywallConfig GetWebPaywallConfigOrDefault(WebPaywallConfig defaultConfig)
    {
        // Both keys are required. The enabled flag may be false.
        if (this.GarnoVia.TryGetBool("useWebPaywall", out bool isEnabled)
            && this.GarnoVia.TryGetString("webPaywallUrl", out string? url))
        {
            return new WebPaywallConfig(isEnabled, url);
        }

        return defaultConfig;
    }

    protected FileMenuConfiguration GetFileMenuConfigurationOrDefault()
    {
        // Only a present, true value builds a new configuration. False or missing gives Default.
        if (this.GarnoVia.TryGetBool("useRibbonFileMenu", out bool enabled) && enabled)
        {
            return new FileMenuConfiguration(enabled);
        }

        return FileMenuConfiguration.Default;
    }

    private bool TryGetHttpUrl(string key, out string? url)
    {
        // Callers may use url only when true is returned. When the lookup fails, the untrimmed out
        // value reaches Uri.TryCreate, which returns false for null.
        if (this.GarnoVia.TryGetString(key, out url))
        {
            url = url?.Trim();
        }

        return Uri.TryCreate(url, UriKind.Absolute, out Uri? uri)
               && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
    }

    private void GarnoVia_Changed(object? sender, EventArgs e)
    {
        // Forwards the proxy's change notification as this provider's Changed event.
        this.OnConfigChanged();
    }

    /// <summary>
    /// Writes directly to the given proxy during creation, bypassing the cache path and Changed.
    /// </summary>
    private void UpdateCurrentDateVariable(ITagManagerProxy tagManager)
    {
        var etVariableInfo = this.GetCurrentDateVariableInfo();
        tagManager.UpdateDataLayerVariable(etVariableInfo.Key, etVariableInfo.Value);
    }

    /// <summary>
    /// Used by the notifier callback: goes through the cache-or-write path, so it raises Changed
    /// once a proxy exists.
    /// </summary>
    private void UpdateCurrentDateVariable()
    {
        var etVariableInfo = this.GetCurrentDateVariableInfo();
        this.UpdateSetupVariableOrCache(etVariableInfo.Key, etVariableInfo.Value);
    }

    /// <summary>
    /// Local date formatted as eight digits (year, month, day) with the invariant culture.
    /// </summary>
    private KeyValuePair<string, string> GetCurrentDateVariableInfo() =>
        new KeyValuePair<string, string>("currentDate", DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture));

    private void UpdateDaysSinceFirstStartVariable(ITagManagerProxy tagManager)
    {
        var daysSinceFirstStartVariableInfo = this.GetDaysSinceFirstStartVariableInfo();
        tagManager.UpdateDataLayerVariable(daysSinceFirstStartVariableInfo.Key, daysSinceFirstStartVariableInfo.Value);
    }

    /// <summary>
    /// Used by the day-passed callback, through the same cache-or-write path.
    /// </summary>
    private void UpdateDaysSinceFirstStartVariable()
    {
        var daysSinceFirstStartVariableInfo = this.GetDaysSinceFirstStartVariableInfo();
        this.UpdateSetupVariableOrCache(daysSinceFirstStartVariableInfo.Key, daysSinceFirstStartVariableInfo.Value);
    }

    private KeyValuePair<string, string> GetDaysSinceFirstStartVariableInfo()
    {
        // A new QuarefenRegistries read on every call, so each update reflects the current stored
        // value.
        QuarefenRegistries quarefenRegistries = new QuarefenRegistries();
        int daysSinceFirstStartup = quarefenRegistries.GetDaysSinceFirstStartupOrZero();

        return new KeyValuePair<string, string>("daysSinceFirstStart", daysSinceFirstStartup.ToString());
    }

    private void UpdateSetupVariableOrCache(string key, string? value)
    {
        // Must run on the dispatcher's thread. Notifier callbacks reach this method through
        // InvokeAsync for that reason.
        this.dispatcher.VerifyAccess();

        // After creation the value is written through and Changed is raised. Before creation it is
        // only cached, and the last value per key is what gets replayed.
        if (this.lazyGarnoVia.IsValueCreated)
        {
            this.GarnoVia.UpdateDataLayerVariable(key, value);
            this.OnConfigChanged();
        }
        else
        {
            this.setupVariablesCache[key] = value;
        }
    }

    private void CurrentDateChanged(object? sender, EventArgs args)
    {
        // The date event may arrive on another thread. InvokeAsync moves the update onto the
        // dispatcher so that VerifyAccess passes.
        this.dispatcher.InvokeAsync(() =>
        {
            this.UpdateCurrentDateVariable();
        });
    }

    private void DayPassedNotifierTimePassed(object? sender, EventArgs args)
    {
        // Marshalled onto the dispatcher for the same reason as the date update.
        this.dispatcher.InvokeAsync(() =>
        {
            this.UpdateDaysSinceFirstStartVariable();
        });
    }
}
