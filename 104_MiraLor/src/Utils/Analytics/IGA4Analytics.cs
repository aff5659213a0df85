/*
 * Declares the tracking calls the app makes for GA4 analytics, on top of the translation, AI
 * assistant, account and activate-with-key analytics interfaces it extends. Its members cover
 * purchases and premium prompts, login, popups, file open and save, OCR, scan and split flows,
 * banners, surveys, install events, themes, comparison and feedback. Many calls come as overloads
 * that differ only in which of trial availability, offer type, screen name or click delay they
 * carry. Optional values are nullable or defaulted, so callers may leave them out.
 */
using OfficeSuite.Translation;
using OfficeSuite.AIAssistant;

using MiraLor.WindowsStore.GoPremiumUWP;
using System;
using System.Collections.Generic;


namespace MiraLor.Utils.Analytics
{

    public interface IGA4Analytics : ITranslationAnalytics , IAIAssistantAnalytics, QuareFen.Account.Analytics.IAccountAnalytics, IActivateWithKeyAnalytics
    {
        /// <summary>
        /// Tells a purchase by product, in-app and billing strings. isSubscription and hasTrial are
        /// required here, unlike the field-based overload, where they default to false.
        /// </summary>
        void TrackPurchaseSuccess(
            string flow,
            string discountCode,
            string product,
            string inApp,
            string billingPeriod,
            string trialPeriod,
            GA4UserFlowData userFlowData,
            string offerType,
            bool isSubscription,
            bool hasTrial);

        /// <summary>
        /// Takes the store prompt's upgrade result in place of the separate product strings.
        /// </summary>
        void TrackPurchaseSuccess(
            MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt.UwpUpgradeResult upgradeResult,
            string inApp,
            bool isTrialAvailable,
            GA4UserFlowData userFlowData);

        /// <summary>
        /// A purchase told in the GA4 purchase event's own fields (the consumable packs' form);
        /// value is the price in the currency given.
        /// </summary>
        void TrackPurchaseSuccess(
            string lastFreeTrialPeriodType,
            string paymentMethod,
            string item_name,
            string item_id,
            string subscriptionPeriod,
            string freeTrialPeriod,
            string currencyCode,
            double value,
            int quantity,
            GA4UserFlowData userFlowData,
            string source,
            bool isSubscription = false,
            bool hasTrial = false,
            string description = null);

        void TrackTrialWithoutCardStarted(GA4UserFlowData userFlowData, string offerType, string screenName);

        /// <summary>
        /// Four overloads: one with no extras, one with trial availability, one with offer type,
        /// and one with offer type and screen name.
        /// </summary>
        void TrackPremiumHintShown(GA4UserFlowData userFlowData, bool isTrialAvailable);

        void TrackPremiumHintShown(GA4UserFlowData userFlowData);

        void TrackPremiumHintShown(GA4UserFlowData userFlowData, string offerType);

        void TrackPremiumHintShown(GA4UserFlowData userFlowData, string offerType, string screenName);

        /// <summary>
        /// Both overloads carry the delay before the click as a TimeSpan; the second also adds
        /// trial availability.
        /// </summary>
        void TrackPremiumHintClicked(
            GA4UserFlowData userFlowData,
            TimeSpan timeBeforeClick);

        void TrackPremiumHintClicked(
            GA4UserFlowData userFlowData,
            bool isTrialAvailable,
            TimeSpan timeBeforeClick);

        /// <summary>
        /// Steps 1 to 4 share one signature, and only step 1 also has an offer-type overload.
        /// PurchaseEvents holds premium_shown_step1 to premium_shown_step4 with matching names.
        /// </summary>
        void TrackPremiumShownStep1(GA4UserFlowData userFlowData, string screenName, bool isTrialAvailable);

        void TrackPremiumShownStep1(GA4UserFlowData userFlowData, string screenName, string offerType);

        void TrackPremiumShownStep2(GA4UserFlowData userFlowData, string screenName, bool isTrialAvailable);

        void TrackPremiumShownStep3(GA4UserFlowData userFlowData, string screenName, bool isTrialAvailable);

        void TrackPremiumShownStep4(GA4UserFlowData userFlowData, string screenName, bool isTrialAvailable);

        /// <summary>
        /// Three overloads: one with screen name and delay, one with trial availability only, and
        /// one with offer type in place of trial availability.
        /// </summary>
        void TrackPremiumClicked(
            GA4UserFlowData userFlowData,
            string screenName,
            bool isTrialAvailable,
            TimeSpan timeBeforeClick);

        void TrackPremiumClicked(GA4UserFlowData userFlowData, bool isTrialAvailable);

        void TrackPremiumClicked(
            GA4UserFlowData userFlowData,
            string screenName,
            string offerType,
            TimeSpan timeBeforeClick);



        void TrackActivateWithKeyShown(string triggeredBy);
        void TrackActivateWithKeySuccess(string triggeredBy);
        /// <summary>
        /// Only the failure call carries an error code.
        /// </summary>
        void TrackActivateWithKeyFail(string triggeredBy, string errorCode);

        void TrackUpdateFound(bool autoUpdateEnabled, bool patchFound, string foundVersion, string fallbackReason);

        void TrackLoginDialogDisplayed(string triggeredBy);
        void TrackLoginSuccess(string loginType, string triggeredBy);
        /// <summary>
        /// The failure call has two overloads, with and without an error code. LoginEvents holds
        /// event names matching these login calls.
        /// </summary>
        void TrackLoginFailed(string errorCode, string loginType, string triggeredBy);
        void TrackLoginFailed(string loginType, string triggeredBy);
        void TrackMandatoryLoginStarted(string triggeredBy);
        void TrackMandatoryLoginFinished(string triggeredBy);

        void TrackPurchaseOrderComplete(string triggeredBy);

        void TrackPopupShown(PopupShownUserFlowData popupShownUserFlowData);
        /// <summary>
        /// options defaults to an empty string, not null.
        /// </summary>
        void TrackPopupClicked(PopupShownUserFlowData popupShownUserFlowData, string clickAction, string options = "");
        void TrackPopupAutoClose(PopupShownUserFlowData popupShownUserFlowData);

        void TrackUpgradeTo64Architecture(string action);

        /// <summary>
        /// isZeroByteFile is nullable, so null leaves it unstated. The second overload adds a
        /// nullable hasRestriction.
        /// </summary>
        void TrackOpenFile(string triggeredBy, string fileType, string fileLocation, bool? isZeroByteFile);
        void TrackOpenFile(string triggeredBy, string fileType, string fileLocation, bool? isZeroByteFile, bool? hasRestriction);

        void TrackOpenTemplateFile(string triggeredBy,
            string fileType, string fileLocation, string templateName, string templateLanguage);
        /// <summary>
        /// error is optional and defaults to null.
        /// </summary>
        void TrackSaveFile(string triggeredBy, string fileType,
            string templateId,
            string error = null);
        void TrackSaveAsFile(string triggeredBy,
            string templateId,
            string error = null);

        void TrackPrintFile(bool printSettingsChanged);

        void TrackMakeSearchableBegin(TriggeredByUserFlowData userFlowData);
        /// <summary>
        /// The page range is passed as strings, and the languages as a sequence.
        /// </summary>
        void TrackMakeSearchableLaunch(string ocrEvent, TriggeredByUserFlowData userFlowData, IEnumerable<string> languages, string options, string startPage, string endPage);
        void TrackMakeSearchableOcrComponentLaunch(string options);

        void TrackFindMakeSearchableLaunch(string options);

        void TrackScanBegin(TriggeredByUserFlowData userFlowData);
        void TrackScanLaunch(TriggeredByUserFlowData userFlowData, bool makeSearchable, IEnumerable<string> languages);

        /// <summary>
        /// Each split call takes a Guid trackingId. TrackSplitBegin lists triggeredBy before it,
        /// while the other three calls list it first.
        /// </summary>
        void TrackSplitBegin(string triggeredBy, Guid trackingId);
        void TrackSplitLaunch(Guid trackingId, string triggeredBy, string option, string optionValue);
        void TrackSplitLaunchChooseFolder(Guid trackingId, string triggeredBy, string option, string optionValue);
        void TrackSplitFinish(Guid trackingId, string triggeredBy, string option, string optionValue, string action);

        /// <summary>
        /// MissingFontsEvents and MissingFontsParams hold names matching these two calls.
        /// </summary>
        void TrackDocumentOpenedWithMissingFonts(string fileExtension);
        void TrackMissingFont(string fileExtension, string fontName);

        void TrackRateUsShown(string hintType);
        void TrackRateUsClicked(string hintType, string clickAction);

        void TrackUserResearchShown();
        void TrackUserResearchClicked(string clickAction);


        void TrackWebView2RuntimeVersion(string version);

        void TrackWebCardButtonClicked(string triggeredBy, Guid trackingId);
        void TrackWebCardShown(string triggeredBy, Guid trackingId);
        void TrackWebCardClosed(string triggeredBy, Guid trackingId);

        void TrackTimeSinceProcessStart(string action);

        /// <summary>
        /// Null when the program leaves unsaid whether it opens documents in tabs.
        /// </summary>
        void TrackMainWindowOpened(bool? opensDocumentsInTabs);

        /// <summary>
        /// Both durations, in milliseconds, are required, while size, page count and paragraph
        /// count are nullable. PerformanceEventParameters holds keys matching the last four
        /// parameters.
        /// </summary>
        void TrackWordDocumentLoadCompleted(long documentLoadDurationMs, long firstPageShownDurationMs, long? documentSizeBytes, int? pageCount, int? paragraphCount);

        void TrackReadModeLaunched(string triggeredBy);

        void TrackAddLinkBegin(AddLinkUserFlowData userFlowData);
        void TrackAddLinkLaunch(AddLinkUserFlowData userFlowData);

        void TrackFlattenWarningShown(FlattenWarningUserFlowData userFlowData);
        void TrackFlattenWarningClicked(FlattenWarningUserFlowData userFlowData, string action, string option);

        void TrackSurveyDuringUsageShown(string triggeredBy);
        void TrackSurveyDuringUsageClicked(string action);

        void TrackAdClicked(string domain);
        void TrackAddShown(string domain);

        // App Install Events
        void TrackAppStart(int isInstallDataAutoGenerated, bool isMsiAppDetected, bool isMsiRedirect);
        /// <summary>
        /// Takes the same three values as TrackAppStart; isInstallDataAutoGenerated is an int, not
        /// a bool.
        /// </summary>
        void TrackFirstOpen(int isInstallDataAutoGenerated, bool isMsiAppDetected, bool isMsiRedirect);

        void TrackHomeBannerShown();
        void TrackHomeBannerClicked(string url);

        // Sign-In Banderol
        void TrackSignInBanderolShown();
        void TrackSignInBanderolClicked();

        /// <summary>
        /// trackingId is a string here, unlike the Guid that the split and web card calls take.
        /// </summary>
        void TrackMigrationCleanupOffer(string trackingId, string screenName);
        void TrackMigrationCleanupDecline(string trackingId, string screenName);
        void TrackMigrationCleanupStart(string trackingId, string screenName);

        void TrackPageView(string pageName);

        /// <summary>
        /// The free AI promotion dialog, shown and its "Try now" clicked, with what opened it.
        /// </summary>
        void TrackAIPromoFreeShown(string triggeredBy);

        void TrackAIPromoFreeClicked(string triggeredBy);

        /// <summary>
        /// The map goes from each file extension name to its default executable, as the parameter
        /// name states.
        /// </summary>
        void TrackDefaultAppExtension(IReadOnlyDictionary<string, string> extensionNameDefaultExeMap, bool isFirstOpen);

        /// <summary>
        /// Theme, user preference mode and change trigger are enums. ThemeEventParameters holds the
        /// theme, theme_user_preference and trigger keys.
        /// </summary>
        void TrackApplicationThemeApplied(
            QuareFen.Wpf.Themes.ApplicationTheme theme,
            QuareFen.Wpf.Themes.UserPreferenceThemeMode userPreferenceThemeMode,
            QuareFen.Wpf.Themes.ThemeChangeTrigger source);

        void TrackDocumentThemeApplied(QuareFen.Wpf.Themes.ApplicationTheme themeDocument, QuareFen.Wpf.Themes.ApplicationTheme themeApplication, QuareFen.Wpf.Themes.DocumentThemeChangeTrigger source);

        /// <summary>
        /// Only action is required; the three nullable flags and errorMessage default to null.
        /// </summary>
        void TrackCompareDocuments(
            CompareAction action,
            bool? formatting = null,
            bool? caseChanges = null,
            bool? tables = null,
            string errorMessage = null);

        /// <summary>
        /// The nullable flags default to null. RecordFeedbackParams holds the matching has_file,
        /// has_email and sent_successfully keys.
        /// </summary>
        void TrackRecordFeedback(
            string action,
            bool? hasFile = null,
            bool? hasEmail = null,
            bool? sentSuccessfully = null);

        /// <summary>
        /// WebViewEvents holds the matching switch_to_web_view name.
        /// </summary>
        void TrackSwitchToWebView();

        // ContextMenu Explorer Shell Extension Events
        void TrackShellContextMenuAction(string triggeredBy);

        // Notification Events
        void TrackNotification(string type, string action, string folder, string fileType);
    }

}
