/*
 * Answers many configuration queries from a tag-manager proxy, exposed by the base class as
 * GarnoVia, and falls back to built-in values when a key gives nothing usable. The constructor
 * hands the base a factory that creates the proxy and seeds three data-layer variables (win-back
 * state, long-term free user promo state and app mode) before returning it, so rules keyed on them
 * have values from the start. Afterwards the Update methods rewrite one variable and then call
 * OnConfigChanged so consumers can re-read. Several getters first write an input, such as the
 * language code or the one-off edition, into the data layer and only then read keys, so their
 * results can vary with that input.
 */
using System;
using System.Collections.Generic;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.AppMode;
using MiraLor.TagManager.Providers;
using MiraLor.TagManager.Providers.AIAssistant;
using MiraLor.TagManager.Providers.Translation;
using OfficeSuite.TagManager.AIAssistant;
using OfficeSuite.TagManager.GarnoVia.Types;
using PDFEditor.Apps.Common.TagManager;
using PDFEditor.Apps.Common.Utils;
using PDFEditorApp.InApps;
using PDFEditorApp.TagManager.Configurations;
using HelpCenterConfiguration = PDFEditorApp.TagManager.Configurations.HelpCenterConfiguration;
using IInAppsWithDisabledTrialConfigProvider = OfficeSuite.TagManager.PDFExtra.IInAppsWithDisabledTrialConfigProvider;
using WinbackState = MiraLor.Controls.Dialogs.WinBack.WinbackState;

namespace PDFEditorApp.TagManager
{
    internal class PdfExtraTagManagerConfigProvider : PdfExtraTagManagerConfigProviderCommon, IRateUsConfigProvider, IOneOffDownloadUrlConfigProvider,
        IMultiYearPlansConfigProvider, IInAppsWithDisabledTrialConfigProvider, IHelpCenterConfigProvider, IInAppsConfigProvider,
        IUwpInAppsConfigProvider, IWebView2CartConfigProvider, ITranslationConfigProvider, IAIAssistantConfigProvider, ITorlatixConsumablesConfigProvider, IConsumablesConfigProvider
    {
        /// <summary>
        /// The factory is passed to the base rather than called here, so the seeding runs whenever
        /// the base invokes it. Both promo states start as noPromo, and app mode reflects
        /// applicationMode.IsFree at the moment the factory runs.
        /// </summary>
        public PdfExtraTagManagerConfigProvider(
            Func<ITagManagerProxy> createGarnoVia,
            IApplicationMode applicationMode,
            IDispatcher dispatcher)
            : base(
                  () =>
                  {
                      ITagManagerProxy tagManager = createGarnoVia();

                      UpdateWinbackStateVariable(tagManager, WinbackState.noPromo);
                      UpdateLongTermFreeUserPromoStateVariable(tagManager, LongTermFreeUserPromoState.noPromo);
                      UpdateAppModeVariable(tagManager, applicationMode.IsFree);

                      return tagManager;
                  },
                  dispatcher)
        {
            // Only a flip between free and premium matters; a mode change that keeps IsFree the
            // same is ignored. The update is queued through the dispatcher, so the data-layer
            // write and OnConfigChanged run there and not on the thread that raised ModeChanged.
            applicationMode.ModeChanged += (_, args) =>
            {
                if (args.OldMode.IsFree != args.NewMode.IsFree)
                {
                    dispatcher.InvokeAsync(() =>
                    {
                        UpdateAppMode(args.NewMode.IsFree);
                    });
                }
            };
        }

        /// <summary>
        /// The data layer is written before the change notification is raised, so listeners that
        /// re-read configuration in response already see the new state.
        /// </summary>
        internal void UpdateWinbackState(WinbackState winbackState)
        {
            UpdateWinbackStateVariable(this.GarnoVia, winbackState);
            OnConfigChanged();
        }

        /// <summary>
        /// Follows the same order as UpdateWinbackState: write the variable first, then notify.
        /// </summary>
        internal void UpdateLongTermFreeUserPromoState(LongTermFreeUserPromoState longTermFreeUserPromoState)
        {
            UpdateLongTermFreeUserPromoStateVariable(this.GarnoVia, longTermFreeUserPromoState);
            OnConfigChanged();
        }

        /// <summary>
        /// Its only caller shown is the dispatcher callback queued by the ModeChanged handler in
        /// the constructor.
        /// </summary>
        private void UpdateAppMode(bool isFree)
        {
            UpdateAppModeVariable(this.GarnoVia, isFree);
            OnConfigChanged();
        }

        /// <summary>
        /// This helper is static because the lambda in the base constructor call cannot use
        /// instance members. The stored value is the enum member name, for example noPromo.
        /// </summary>
        private static void UpdateWinbackStateVariable(ITagManagerProxy tagManager, WinbackState winbackState)
        {
            tagManager.UpdateDataLayerVariable("winbackState", winbackState.ToString());
        }

        private static void UpdateLongTermFreeUserPromoStateVariable(ITagManagerProxy tagManager, LongTermFreeUserPromoState longTermFreeUserPromoState)
        {
            tagManager.UpdateDataLayerVariable("longTermFreeUserPromoState", longTermFreeUserPromoState.ToString());
        }

        private static void UpdateAppModeVariable(ITagManagerProxy tagManager, bool isFree)
        {
            // App mode is stored as the text free or premium, not as a boolean.
            tagManager.UpdateDataLayerVariable("appMode", isFree ? "free" : "premium");
        }

        /// <summary>
        /// A present value such as "a||b|" yields the two ids a and b because empty pieces are
        /// dropped. A present but empty string therefore gives an empty list, not the two defaults
        /// below.
        /// </summary>
        public IEnumerable<string> GetInAppsWithDisabledTrial()
        {
            if (GarnoVia.TryGetString("inAppsWithDisabledTrial", out string value))
            {
                // ids are separated by "|"
                return value.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
            }

            // if Tag Manager can't give a value from any reason, use default
            return new string[]
            {
                "com.quarefen.pdfextra.windows.personal-noconvert.49.99.14trial.yearly",
                "com.quarefen.pdfextra.windows.personal-noconvert.50.28.14trial.yearly",
            };
        }

        /// <summary>
        /// languageCode is written into the data layer before any read, so the six URL keys can
        /// resolve per language. Each lookup's result is passed on whether or not it succeeded, and
        /// HelpCenterConfiguration replaces nulls with defaults, using the same code to pick the
        /// localized feedback page.
        /// </summary>
        public HelpCenterConfiguration GetHelpCenterConfig(string languageCode)
        {
            GarnoVia.UpdateDataLayerVariable("languageCode", languageCode);

            GarnoVia.TryGetString("videoTutorialsUrl", out string videoTutorialsUrl);
            GarnoVia.TryGetString("userGuideUrl", out string userGuideUrl);
            GarnoVia.TryGetString("helpCenterUrl", out string helpCenterUrl);
            GarnoVia.TryGetString("blogUrl", out string blogUrl);
            GarnoVia.TryGetString("contactSupportUrl", out string contactSupportUrl);
            GarnoVia.TryGetString("provideFeedbackUrl", out string provideFeedbackUrl);

            return new HelpCenterConfiguration(
                videoTutorialsUrl,
                userGuideUrl,
                helpCenterUrl,
                blogUrl,
                contactSupportUrl,
                provideFeedbackUrl,
                languageCode);
        }

        public RateUsConfiguration GetRateUsConfiguration()
        {
            // The three cooldown values stay null unless found, which lets RateUsConfiguration
            // tell a missing key from an explicit 0 and still honour 0 days.
            int? doNotShowAfterCloseDays = default;
            if (GarnoVia.TryGetInt("doNotShowAfterCloseDays", out var intValue))
            {
                doNotShowAfterCloseDays = intValue;
            }

            int? doNotShowAfterPositiveRateDays = default;
            if (GarnoVia.TryGetInt("doNotShowAfterPositiveRateDays", out intValue))
            {
                doNotShowAfterPositiveRateDays = intValue;
            }

            int? doNotShowAfterNegativeRateDays = default;
            if (GarnoVia.TryGetInt("doNotShowAfterNegativeRateDays", out intValue))
            {
                doNotShowAfterNegativeRateDays = intValue;
            }

            GarnoVia.TryGetString("rateUsNegativeUrlWpf", out string rateUsNegativeUrlWpf);
            GarnoVia.TryGetString("rateUsNegativeUrlUwp", out string rateUsNegativeUrlUwp);
            GarnoVia.TryGetString("rateUsNegativeUrlAmazon", out string rateUsNegativeUrlAmazon);
            GarnoVia.TryGetString("rateUsPositiveAnonymousUrlWpf", out string rateUsPositiveAnonymousUrlWpf);

            // These four lookups ignore their success flag. Whatever int comes back is passed on,
            // and RateUsConfiguration replaces anything below 1 with its own default.
            GarnoVia.TryGetInt("showAfterSavedDocumentsCount", out int showAfterSavedDocumentsCount);
            GarnoVia.TryGetInt("showAfterOpenedDocumentsCount", out int showAfterOpenedDocumentsCount);
            GarnoVia.TryGetInt("showAfterOpenedDocumentInactivitySeconds", out int showAfterOpenedDocumentInactivitySeconds);
            GarnoVia.TryGetInt("showAfterConvertedDocumentsCount", out int showAfterConvertedDocumentsCount);

            return new RateUsConfiguration(
                doNotShowAfterCloseDays,
                doNotShowAfterPositiveRateDays,
                doNotShowAfterNegativeRateDays,
                rateUsNegativeUrlWpf,
                rateUsNegativeUrlUwp,
                rateUsNegativeUrlAmazon,
                rateUsPositiveAnonymousUrlWpf,
                showAfterSavedDocumentsCount,
                showAfterOpenedDocumentsCount,
                showAfterOpenedDocumentInactivitySeconds,
                showAfterConvertedDocumentsCount);
        }

        /// <summary>
        /// The discount code comes from the key DefaultDiscountCode. Arguments follow the
        /// constructor's order, which differs from the property order.
        /// </summary>
        public InAppsConfiguration GetInAppsConfig()
        {
            GarnoVia.TryGetString("InAppPremium", out string inAppPremium);
            GarnoVia.TryGetString("InAppPremiumTwoYears", out string inAppPremiumTwoYears);
            GarnoVia.TryGetString("InAppPremiumThreeYears", out string inAppPremiumThreeYears);
            GarnoVia.TryGetString("InAppOneOff", out string inAppOneOff);
            GarnoVia.TryGetString("InAppUltimate", out string inAppUltimate);
            GarnoVia.TryGetString("InAppUltimateForSubscriptionUpgrade", out string inAppUltimateForSubscriptionUpgrade);
            GarnoVia.TryGetString("DefaultDiscountCode", out string discountCode);

            return new InAppsConfiguration(
                inAppPremium,
                inAppOneOff,
                inAppUltimate,
                discountCode,
                inAppPremiumTwoYears,
                inAppPremiumThreeYears,
                inAppUltimateForSubscriptionUpgrade);
        }

        public string GetOneOffDownloadUrl(string oneOffEdition)
        {
            // The edition is written first so installationDownloadURL can resolve per edition;
            // when that key is missing, a fixed download page is returned instead.
            GarnoVia.UpdateDataLayerVariable("activationKeyEdition", oneOffEdition);

            if (!GarnoVia.TryGetString("installationDownloadURL", out string value))
            {
                value = "https://docapp.example/download";
            }

            return value;
        }

        /// <summary>
        /// No defaults are applied here. WebCartManager returns no cart when the template comes
        /// back null.
        /// </summary>
        public WebView2CartConfiguration GetWebView2RuntimeCartConfiguration()
        {
            GarnoVia.TryGetString("cart_url_template", out string cartUrlTemplate);
            GarnoVia.TryGetString("cart_name", out string cartName);
            GarnoVia.TryGetBool("is_webview2_removeable", out bool isRemoveable);

            return new WebView2CartConfiguration(cartUrlTemplate, cartName, isRemoveable);
        }

        /// <summary>
        /// Reads the key showPremiumMultiYearPlans2 and returns whatever bool the lookup leaves,
        /// without checking whether the lookup succeeded.
        /// </summary>
        public bool ShowPremiumMultiYearPlans()
        {
            GarnoVia.TryGetBool("showPremiumMultiYearPlans2", out bool value);
            return value;
        }

        /// <summary>
        /// Reads the same InAppPremium, InAppUltimate and InAppOneOff keys as GetInAppsConfig; only
        /// the fallback ids applied in UwpInAppsConfiguration differ.
        /// </summary>
        public UwpInAppsConfiguration GetUwpInAppsConfig()
        {
            GarnoVia.TryGetString("InAppPremium", out string inAppPremium);
            GarnoVia.TryGetString("InAppUltimate", out string inAppUltimate);
            GarnoVia.TryGetString("InAppOneOff", out string inAppOneOff);

            return new UwpInAppsConfiguration(inAppPremium, inAppUltimate, inAppOneOff);
        }

        /// <summary>
        /// The view limits stay null when missing, so WinBackConfiguration applies 50 and 1. The
        /// other four values are passed on regardless of lookup success, and a zero threshold
        /// becomes 15 or 14 there.
        /// </summary>
        public WinBackConfiguration GetWinBackConfig()
        {
            GarnoVia.TryGetBool("WinbackIsEnabled", out bool isEnabled);
            GarnoVia.TryGetInt("WinBackFreeTrialThresholdDays", out int freeTrialThresholdDays);
            GarnoVia.TryGetInt("WinBackDaysBeforeExpirationThreshold", out int daysBeforeExpirationThreshold);
            GarnoVia.TryGetInt("WinBackDaysBetweenViews", out int daysBetweenViews);

            int? maxViews = default;
            if (GarnoVia.TryGetInt("WinBackMaxViews", out int intValue))
            {
                maxViews = intValue;
            }

            int? maxViewsPerDay = default;
            if (GarnoVia.TryGetInt("WinBackMaxViewsPerDay", out intValue))
            {
                maxViewsPerDay = intValue;
            }

            return new(isEnabled, freeTrialThresholdDays, daysBeforeExpirationThreshold, daysBetweenViews, maxViews, maxViewsPerDay);
        }

        /// <summary>
        /// Passes false as the fallback value to the base helper.
        /// </summary>
        public bool GetIsTranslationEnabled() => GetIsTranslationEnabledOrDefault(false);

        public OfficeSuite.TagManager.Translation.PDFTranslationConfiguration GetPDFTranslationConfiguration()
        {
            return GetPDFTranslationConfigOrDefault();
        }

        /// <summary>
        /// Always returns the built-in PdfExtra defaults; the AI assistant settings are not read
        /// from the tag manager here.
        /// </summary>
        public AIAssistantConfiguration AIAssistantConfiguration => AIAssistantConfiguration.DefaultPdfExtra;

        /// <summary>
        /// Hands the PdfExtra default configuration to the base lookup as its fallback.
        /// </summary>
        public OfficeSuite.TagManager.TorlatixConsumables.TorlatixConsumablesConfiguration TorlatixConsumablesConfiguration => GetTorlatixConsumablesConfig(OfficeSuite.TagManager.TorlatixConsumables.TorlatixConsumablesConfiguration.DefaultPdfExtra);
    }
}
