// Stand-in for the GA4 analytics client: analytics is an outside service that is not rebuilt here;
// every event is dropped and nothing is sent.
using OfficeSuite.Translation;
using OfficeSuite.AIAssistant;
using MiraLor.WindowsStore.GoPremiumUWP;
using System;
using System.Collections.Generic;
using QuareFen.Core.Contracts.Interfaces;

namespace MiraLor.Utils.Analytics
{
    /// <summary>
    /// The analytics events of the programs, dropped: no event leaves the machine.
    /// </summary>
    public class MSGA4AnalyticsImpl : IGA4Analytics
    {
        public MSGA4AnalyticsImpl()
        {
        }

        public MSGA4AnalyticsImpl(IAnalyticsTracker analyticsTracker, ILogger logger, bool logTimeMeasurement)
        {
        }

        public void TrackPurchaseSuccess(string flow, string discountCode, string product, string inApp, string billingPeriod, string trialPeriod, GA4UserFlowData userFlowData, string offerType, bool isSubscription, bool hasTrial) { }
        public void TrackPurchaseSuccess(MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt.UwpUpgradeResult upgradeResult, string inApp, bool isTrialAvailable, GA4UserFlowData userFlowData) { }
        public void TrackPurchaseSuccess(string lastFreeTrialPeriodType, string paymentMethod, string item_name, string item_id, string subscriptionPeriod, string freeTrialPeriod, string currencyCode, double value, int quantity, GA4UserFlowData userFlowData, string source, bool isSubscription = false, bool hasTrial = false, string description = null) { }
        public void TrackTrialWithoutCardStarted(GA4UserFlowData userFlowData, string offerType, string screenName) { }
        public void TrackPremiumHintShown(GA4UserFlowData userFlowData, bool isTrialAvailable) { }
        public void TrackPremiumHintShown(GA4UserFlowData userFlowData) { }
        public void TrackPremiumHintShown(GA4UserFlowData userFlowData, string offerType) { }
        public void TrackPremiumHintShown(GA4UserFlowData userFlowData, string offerType, string screenName) { }
        public void TrackPremiumHintClicked(GA4UserFlowData userFlowData, TimeSpan timeBeforeClick) { }
        public void TrackPremiumHintClicked(GA4UserFlowData userFlowData, bool isTrialAvailable, TimeSpan timeBeforeClick) { }
        public void TrackPremiumShownStep1(GA4UserFlowData userFlowData, string screenName, bool isTrialAvailable) { }
        public void TrackPremiumShownStep1(GA4UserFlowData userFlowData, string screenName, string offerType) { }
        public void TrackPremiumShownStep2(GA4UserFlowData userFlowData, string screenName, bool isTrialAvailable) { }
        public void TrackPremiumShownStep3(GA4UserFlowData userFlowData, string screenName, bool isTrialAvailable) { }
        public void TrackPremiumShownStep4(GA4UserFlowData userFlowData, string screenName, bool isTrialAvailable) { }
        public void TrackPremiumClicked(GA4UserFlowData userFlowData, string screenName, bool isTrialAvailable, TimeSpan timeBeforeClick) { }
        public void TrackPremiumClicked(GA4UserFlowData userFlowData, bool isTrialAvailable) { }
        public void TrackPremiumClicked(GA4UserFlowData userFlowData, string screenName, string offerType, TimeSpan timeBeforeClick) { }
        public void TrackActivateWithKeyShown(string triggeredBy) { }
        public void TrackActivateWithKeySuccess(string triggeredBy) { }
        public void TrackActivateWithKeyFail(string triggeredBy, string errorCode) { }
        public void TrackUpdateFound(bool autoUpdateEnabled, bool patchFound, string foundVersion, string fallbackReason) { }
        public void TrackLoginDialogDisplayed(string triggeredBy) { }
        public void TrackLoginSuccess(string loginType, string triggeredBy) { }
        public void TrackLoginFailed(string errorCode, string loginType, string triggeredBy) { }
        public void TrackLoginFailed(string loginType, string triggeredBy) { }
        public void TrackMandatoryLoginStarted(string triggeredBy) { }
        public void TrackMandatoryLoginFinished(string triggeredBy) { }
        public void TrackPurchaseOrderComplete(string triggeredBy) { }
        public void TrackPopupShown(PopupShownUserFlowData popupShownUserFlowData) { }
        public void TrackPopupClicked(PopupShownUserFlowData popupShownUserFlowData, string clickAction, string options = "") { }
        public void TrackPopupAutoClose(PopupShownUserFlowData popupShownUserFlowData) { }
        public void TrackUpgradeTo64Architecture(string action) { }
        public void TrackOpenFile(string triggeredBy, string fileType, string fileLocation, bool? isZeroByteFile) { }
        public void TrackOpenFile(string triggeredBy, string fileType, string fileLocation, bool? isZeroByteFile, bool? hasRestriction) { }
        public void TrackOpenTemplateFile(string triggeredBy, string fileType, string fileLocation, string templateName, string templateLanguage) { }
        public void TrackSaveFile(string triggeredBy, string fileType, string templateId, string error = null) { }
        public void TrackSaveAsFile(string triggeredBy, string templateId, string error = null) { }
        public void TrackPrintFile(bool printSettingsChanged) { }
        public void TrackMakeSearchableBegin(TriggeredByUserFlowData userFlowData) { }
        public void TrackMakeSearchableLaunch(string ocrEvent, TriggeredByUserFlowData userFlowData, IEnumerable<string> languages, string options, string startPage, string endPage) { }
        public void TrackMakeSearchableOcrComponentLaunch(string options) { }
        public void TrackFindMakeSearchableLaunch(string options) { }
        public void TrackScanBegin(TriggeredByUserFlowData userFlowData) { }
        public void TrackScanLaunch(TriggeredByUserFlowData userFlowData, bool makeSearchable, IEnumerable<string> languages) { }
        public void TrackSplitBegin(string triggeredBy, Guid trackingId) { }
        public void TrackSplitLaunch(Guid trackingId, string triggeredBy, string option, string optionValue) { }
        public void TrackSplitLaunchChooseFolder(Guid trackingId, string triggeredBy, string option, string optionValue) { }
        public void TrackSplitFinish(Guid trackingId, string triggeredBy, string option, string optionValue, string action) { }
        public void TrackDocumentOpenedWithMissingFonts(string fileExtension) { }
        public void TrackMissingFont(string fileExtension, string fontName) { }
        public void TrackRateUsShown(string hintType) { }
        public void TrackRateUsClicked(string hintType, string clickAction) { }
        public void TrackUserResearchShown() { }
        public void TrackUserResearchClicked(string clickAction) { }
        public void TrackWebView2RuntimeVersion(string version) { }
        public void TrackWebCardButtonClicked(string triggeredBy, Guid trackingId) { }
        public void TrackWebCardShown(string triggeredBy, Guid trackingId) { }
        public void TrackWebCardClosed(string triggeredBy, Guid trackingId) { }
        public void TrackTimeSinceProcessStart(string action) { }
        public void TrackMainWindowOpened(bool? opensDocumentsInTabs) { }
        public void TrackWordDocumentLoadCompleted(long documentLoadDurationMs, long firstPageShownDurationMs, long? documentSizeBytes, int? pageCount, int? paragraphCount) { }
        public void TrackReadModeLaunched(string triggeredBy) { }
        public void TrackAddLinkBegin(AddLinkUserFlowData userFlowData) { }
        public void TrackAddLinkLaunch(AddLinkUserFlowData userFlowData) { }
        public void TrackFlattenWarningShown(FlattenWarningUserFlowData userFlowData) { }
        public void TrackFlattenWarningClicked(FlattenWarningUserFlowData userFlowData, string action, string option) { }
        public void TrackSurveyDuringUsageShown(string triggeredBy) { }
        public void TrackSurveyDuringUsageClicked(string action) { }
        public void TrackAdClicked(string domain) { }
        public void TrackAddShown(string domain) { }
        public void TrackAppStart(int isInstallDataAutoGenerated, bool isMsiAppDetected, bool isMsiRedirect) { }
        public void TrackFirstOpen(int isInstallDataAutoGenerated, bool isMsiAppDetected, bool isMsiRedirect) { }
        public void TrackHomeBannerShown() { }
        public void TrackHomeBannerClicked(string url) { }
        public void TrackSignInBanderolShown() { }
        public void TrackSignInBanderolClicked() { }
        public void TrackMigrationCleanupOffer(string trackingId, string screenName) { }
        public void TrackMigrationCleanupDecline(string trackingId, string screenName) { }
        public void TrackMigrationCleanupStart(string trackingId, string screenName) { }
        public void TrackPageView(string pageName) { }
        public void TrackAIPromoFreeShown(string triggeredBy) { }
        public void TrackAIPromoFreeClicked(string triggeredBy) { }
        public void TrackDefaultAppExtension(IReadOnlyDictionary<string, string> extensionNameDefaultExeMap, bool isFirstOpen) { }
        public void TrackApplicationThemeApplied(QuareFen.Wpf.Themes.ApplicationTheme theme, QuareFen.Wpf.Themes.UserPreferenceThemeMode userPreferenceThemeMode, QuareFen.Wpf.Themes.ThemeChangeTrigger source) { }
        public void TrackDocumentThemeApplied(QuareFen.Wpf.Themes.ApplicationTheme themeDocument, QuareFen.Wpf.Themes.ApplicationTheme themeApplication, QuareFen.Wpf.Themes.DocumentThemeChangeTrigger source) { }
        public void TrackCompareDocuments(CompareAction action, bool? formatting = null, bool? caseChanges = null, bool? tables = null, string errorMessage = null) { }
        public void TrackRecordFeedback(string action, bool? hasFile = null, bool? hasEmail = null, bool? sentSuccessfully = null) { }
        public void TrackSwitchToWebView() { }
        public void TrackShellContextMenuAction(string triggeredBy) { }
        public void TrackNotification(string type, string action, string folder, string fileType) { }
        public void TrackTranslateViewShown() { }
        public void TrackTranslateClicked(int wordCount, long fileSizeBytes, bool overLimit) { }
        public void TrackTranslateResult(bool success, string errorCode, int chargedCharacters, int exceededWords, bool exceededLimit) { }
        public void TrackTranslateResult(bool success, string errorCode, int chargedCharacters) { }
        public void TrackAiParaphraserClick(string language, int wordCount, int tokenCount) { }
        public void TrackAiParaphraserResult(bool success, string errorMessage, string lang) { }
        public void TrackAiFixGrammarClick(string language, int wordCount, int tokenCount) { }
        public void TrackAiFixGrammarResult(bool success, string errorMessage, string lang) { }
    }
}
