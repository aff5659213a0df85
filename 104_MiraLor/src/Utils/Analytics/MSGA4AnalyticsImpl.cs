using OfficeSuite.Translation;
using OfficeSuite.AIAssistant;
using MiraLor.WindowsStore.GoPremiumUWP;
using MiraLor.Utils.Analytics.Themes;
using System;
using System.Collections.Generic;
using System.Linq;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Diagnostics;

namespace MiraLor.Utils.Analytics
{
    /// <summary>
    /// The programs' analytics events, each with its parameters, handed to the tracker that the
    /// common registrations give (the navigation-aware AnalyticsClient, which adds the common
    /// dimensions and sends). Built without a tracker, it drops every event.
    /// </summary>
    public class MSGA4AnalyticsImpl : IGA4Analytics
    {
        private readonly IAnalyticsTracker analyticsTracker;
        private readonly ILogger logger;
        private readonly bool logTimeMeasurement;

        /// <summary>
        /// Takes the tracker and logger that the program's registrations give through the service
        /// locator; a program that registers no tracker (the synchroniser) drops its events.
        /// </summary>
        public MSGA4AnalyticsImpl()
            : this(FromRegistrations<IAnalyticsTracker>(), FromRegistrations<ILogger>(), AppConfiguration.LogTimeMeasurement)
        {
        }

        private static T FromRegistrations<T>() where T : class
        {
            try
            {
                return global::CommonServiceLocator.ServiceLocator.Current.GetInstance<T>();
            }
            catch (global::CommonServiceLocator.ActivationException)
            {
                return null;
            }
        }

        public MSGA4AnalyticsImpl(IAnalyticsTracker analyticsTracker, ILogger logger, bool logTimeMeasurement)
        {
            this.analyticsTracker = analyticsTracker;
            this.logger = logger;
            this.logTimeMeasurement = logTimeMeasurement;
        }

        public void TrackPurchaseSuccess(string flow, string discountCode, string product, string inApp, string billingPeriod, string trialPeriod, GA4UserFlowData userFlowData, string offerType, bool isSubscription, bool hasTrial)
        {
            Track(PurchaseEvents.purchase_success, userFlowData, ("flow", flow), ("discount_code", discountCode), ("product", product), ("in_app", inApp),
                ("billing_period", billingPeriod), ("trial_period", trialPeriod), ("offer_type", offerType));
            TrackPurchaseKind(userFlowData, inApp, isSubscription, hasTrial);
        }

        public void TrackPurchaseSuccess(MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt.UwpUpgradeResult upgradeResult, string inApp, bool isTrialAvailable, GA4UserFlowData userFlowData) =>
            Track(PurchaseEvents.purchase_success, userFlowData, ("in_app", inApp), ("product", upgradeResult?.StoreProduct?.StoreId),
                ("purchase_status", upgradeResult?.StorePurchaseStatus.ToString()), ("is_trial_available", YesNo(isTrialAvailable)));

        public void TrackPurchaseSuccess(string lastFreeTrialPeriodType, string paymentMethod, string item_name, string item_id, string subscriptionPeriod, string freeTrialPeriod, string currencyCode, double value, int quantity, GA4UserFlowData userFlowData, string source, bool isSubscription = false, bool hasTrial = false, string description = null)
        {
            Track(PurchaseEvents.purchase_success, userFlowData, ("last_free_trial_period_type", lastFreeTrialPeriodType), ("payment_method", paymentMethod),
                ("item_name", item_name), ("item_id", item_id), ("subscription_period", subscriptionPeriod), ("free_trial_period", freeTrialPeriod),
                ("currency", currencyCode), ("value", value), ("quantity", quantity), ("source", source), ("description", description));
            TrackPurchaseKind(userFlowData, item_id, isSubscription, hasTrial);
        }

        public void TrackTrialWithoutCardStarted(GA4UserFlowData userFlowData, string offerType, string screenName) =>
            Track(PurchaseEvents.start_trial_client, userFlowData, ("offer_type", offerType), ("screen_name", screenName));

        public void TrackPremiumHintShown(GA4UserFlowData userFlowData, bool isTrialAvailable) =>
            Track(PurchaseEvents.premium_hint_shown, userFlowData, ("is_trial_available", YesNo(isTrialAvailable)));

        public void TrackPremiumHintShown(GA4UserFlowData userFlowData) => Track(PurchaseEvents.premium_hint_shown, userFlowData);

        public void TrackPremiumHintShown(GA4UserFlowData userFlowData, string offerType) =>
            Track(PurchaseEvents.premium_hint_shown, userFlowData, ("offer_type", offerType));

        public void TrackPremiumHintShown(GA4UserFlowData userFlowData, string offerType, string screenName) =>
            Track(PurchaseEvents.premium_hint_shown, userFlowData, ("offer_type", offerType), ("screen_name", screenName));

        public void TrackPremiumHintClicked(GA4UserFlowData userFlowData, TimeSpan timeBeforeClick) =>
            Track(PurchaseEvents.premium_hint_clicked, userFlowData, ("time_before_click", timeBeforeClick.ToAnalyticsInterval()));

        public void TrackPremiumHintClicked(GA4UserFlowData userFlowData, bool isTrialAvailable, TimeSpan timeBeforeClick) =>
            Track(PurchaseEvents.premium_hint_clicked, userFlowData, ("is_trial_available", YesNo(isTrialAvailable)), ("time_before_click", timeBeforeClick.ToAnalyticsInterval()));

        public void TrackPremiumShownStep1(GA4UserFlowData userFlowData, string screenName, bool isTrialAvailable) =>
            Track(PurchaseEvents.premium_shown_step1, userFlowData, ("screen_name", screenName), ("is_trial_available", YesNo(isTrialAvailable)));

        public void TrackPremiumShownStep1(GA4UserFlowData userFlowData, string screenName, string offerType) =>
            Track(PurchaseEvents.premium_shown_step1, userFlowData, ("screen_name", screenName), ("offer_type", offerType));

        public void TrackPremiumShownStep2(GA4UserFlowData userFlowData, string screenName, bool isTrialAvailable) =>
            Track(PurchaseEvents.premium_shown_step2, userFlowData, ("screen_name", screenName), ("is_trial_available", YesNo(isTrialAvailable)));

        public void TrackPremiumShownStep3(GA4UserFlowData userFlowData, string screenName, bool isTrialAvailable) =>
            Track(PurchaseEvents.premium_shown_step3, userFlowData, ("screen_name", screenName), ("is_trial_available", YesNo(isTrialAvailable)));

        public void TrackPremiumShownStep4(GA4UserFlowData userFlowData, string screenName, bool isTrialAvailable) =>
            Track(PurchaseEvents.premium_shown_step4, userFlowData, ("screen_name", screenName), ("is_trial_available", YesNo(isTrialAvailable)));

        public void TrackPremiumClicked(GA4UserFlowData userFlowData, string screenName, bool isTrialAvailable, TimeSpan timeBeforeClick) =>
            Track(PurchaseEvents.premium_clicked, userFlowData, ("screen_name", screenName), ("is_trial_available", YesNo(isTrialAvailable)),
                ("time_before_click", timeBeforeClick.ToAnalyticsInterval()));

        public void TrackPremiumClicked(GA4UserFlowData userFlowData, bool isTrialAvailable) =>
            Track(PurchaseEvents.premium_clicked, userFlowData, ("is_trial_available", YesNo(isTrialAvailable)));

        public void TrackPremiumClicked(GA4UserFlowData userFlowData, string screenName, string offerType, TimeSpan timeBeforeClick) =>
            Track(PurchaseEvents.premium_clicked, userFlowData, ("screen_name", screenName), ("offer_type", offerType),
                ("time_before_click", timeBeforeClick.ToAnalyticsInterval()));

        public void TrackActivateWithKeyShown(string triggeredBy) => Track(ActivateWithKeyEvents.activate_with_key_shown, ("triggered_by", triggeredBy));
        public void TrackActivateWithKeySuccess(string triggeredBy) => Track(ActivateWithKeyEvents.activate_with_key_success, ("triggered_by", triggeredBy));
        public void TrackActivateWithKeyFail(string triggeredBy, string errorCode) =>
            Track(ActivateWithKeyEvents.activate_with_key_fail, ("triggered_by", triggeredBy), ("error_code", errorCode));

        public void TrackUpdateFound(bool autoUpdateEnabled, bool patchFound, string foundVersion, string fallbackReason) =>
            Track(SystemEvents.update_found, ("auto_update_enabled", YesNo(autoUpdateEnabled)), ("patch_found", YesNo(patchFound)),
                ("found_version", foundVersion), ("fallback_reason", fallbackReason));

        public void TrackLoginDialogDisplayed(string triggeredBy) => Track(LoginEvents.login_dialog_displayed, ("triggered_by", triggeredBy));
        public void TrackLoginSuccess(string loginType, string triggeredBy) => Track(LoginEvents.login_success, ("login_type", loginType), ("triggered_by", triggeredBy));
        public void TrackLoginFailed(string errorCode, string loginType, string triggeredBy) =>
            Track(LoginEvents.login_failed, ("error_code", errorCode), ("login_type", loginType), ("triggered_by", triggeredBy));
        public void TrackLoginFailed(string loginType, string triggeredBy) => Track(LoginEvents.login_failed, ("login_type", loginType), ("triggered_by", triggeredBy));
        public void TrackMandatoryLoginStarted(string triggeredBy) => Track(LoginEvents.mandatory_login_started, ("triggered_by", triggeredBy));
        public void TrackMandatoryLoginFinished(string triggeredBy) => Track(LoginEvents.mandatory_login_finished, ("triggered_by", triggeredBy));

        public void TrackPurchaseOrderComplete(string triggeredBy) => Track(PurchaseEvents.purchase_order_complete, ("triggered_by", triggeredBy));

        public void TrackPopupShown(PopupShownUserFlowData popupShownUserFlowData) => Track(PopupEvents.popup_shown, Popup(popupShownUserFlowData));
        public void TrackPopupClicked(PopupShownUserFlowData popupShownUserFlowData, string clickAction, string options = "") =>
            Track(PopupEvents.popup_clicked, Popup(popupShownUserFlowData).Concat(new[] { ("click_action", (object)clickAction), ("options", options) }).ToArray());
        public void TrackPopupAutoClose(PopupShownUserFlowData popupShownUserFlowData) => Track(PopupEvents.popup_auto_close, Popup(popupShownUserFlowData));

        public void TrackUpgradeTo64Architecture(string action) => Track(SystemEvents.upgrade_to_64, ("action", action));

        public void TrackOpenFile(string triggeredBy, string fileType, string fileLocation, bool? isZeroByteFile) =>
            TrackOpenFile(triggeredBy, fileType, fileLocation, isZeroByteFile, null);
        public void TrackOpenFile(string triggeredBy, string fileType, string fileLocation, bool? isZeroByteFile, bool? hasRestriction) =>
            Track("open_file", ("triggered_by", triggeredBy), ("file_type", fileType), ("file_location", fileLocation),
                ("is_zero_byte_file", YesNo(isZeroByteFile)), ("has_restriction", YesNo(hasRestriction)));
        public void TrackOpenTemplateFile(string triggeredBy, string fileType, string fileLocation, string templateName, string templateLanguage) =>
            Track("open_template_file", ("triggered_by", triggeredBy), ("file_type", fileType), ("file_location", fileLocation),
                ("template_name", templateName), ("template_language", templateLanguage));
        public void TrackSaveFile(string triggeredBy, string fileType, string templateId, string error = null) =>
            Track("save_file", ("triggered_by", triggeredBy), ("file_type", fileType), ("template_id", templateId), ("error", error));
        public void TrackSaveAsFile(string triggeredBy, string templateId, string error = null) =>
            Track("save_as_file", ("triggered_by", triggeredBy), ("template_id", templateId), ("error", error));
        public void TrackPrintFile(bool printSettingsChanged) => Track("print_file", ("print_settings_changed", YesNo(printSettingsChanged)));

        public void TrackMakeSearchableBegin(TriggeredByUserFlowData userFlowData) =>
            Track(MakeSearchableEvents.make_searchable_begin, ("tracking_id", userFlowData?.TrackingId.ToString()), ("triggered_by", userFlowData?.TriggeredBy));
        public void TrackMakeSearchableLaunch(string ocrEvent, TriggeredByUserFlowData userFlowData, IEnumerable<string> languages, string options, string startPage, string endPage) =>
            Track(ocrEvent, ("tracking_id", userFlowData?.TrackingId.ToString()), ("triggered_by", userFlowData?.TriggeredBy), ("languages", Join(languages)),
                ("options", options), ("start_page", startPage), ("end_page", endPage));
        public void TrackMakeSearchableOcrComponentLaunch(string options) => Track(MakeSearchableEvents.make_searchable_ocr_component_launch, ("options", options));

        public void TrackFindMakeSearchableLaunch(string options) => Track(FindEvents.find_make_searchable_launch, ("options", options));

        public void TrackScanBegin(TriggeredByUserFlowData userFlowData) =>
            Track(ScanEvents.scan_begin, ("tracking_id", userFlowData?.TrackingId.ToString()), ("triggered_by", userFlowData?.TriggeredBy));
        public void TrackScanLaunch(TriggeredByUserFlowData userFlowData, bool makeSearchable, IEnumerable<string> languages) =>
            Track(ScanEvents.scan_launch, ("tracking_id", userFlowData?.TrackingId.ToString()), ("triggered_by", userFlowData?.TriggeredBy),
                ("make_searchable", YesNo(makeSearchable)), ("languages", Join(languages)));

        public void TrackSplitBegin(string triggeredBy, Guid trackingId) => Track(SplitEvents.split_begin, ("triggered_by", triggeredBy), ("tracking_id", trackingId.ToString()));
        public void TrackSplitLaunch(Guid trackingId, string triggeredBy, string option, string optionValue) =>
            Track(SplitEvents.split_launch, ("tracking_id", trackingId.ToString()), ("triggered_by", triggeredBy), ("option", option), ("option_value", optionValue));
        public void TrackSplitLaunchChooseFolder(Guid trackingId, string triggeredBy, string option, string optionValue) =>
            Track(SplitEvents.split_launch_choose_folder, ("tracking_id", trackingId.ToString()), ("triggered_by", triggeredBy), ("option", option), ("option_value", optionValue));
        public void TrackSplitFinish(Guid trackingId, string triggeredBy, string option, string optionValue, string action) =>
            Track(SplitEvents.split_finish, ("tracking_id", trackingId.ToString()), ("triggered_by", triggeredBy), ("option", option), ("option_value", optionValue), ("action", action));

        public void TrackDocumentOpenedWithMissingFonts(string fileExtension) => Track(MissingFontsEvents.file_with_missing_fonts, (MissingFontsParams.file_ext, fileExtension));
        public void TrackMissingFont(string fileExtension, string fontName) =>
            Track(MissingFontsEvents.missing_font, (MissingFontsParams.file_ext, fileExtension), (MissingFontsParams.font_name, fontName));

        public void TrackRateUsShown(string hintType) => Track(RateUsEvents.rateus_shown, ("hint_type", hintType));
        public void TrackRateUsClicked(string hintType, string clickAction) => Track(RateUsEvents.rateus_clicked, ("hint_type", hintType), ("click_action", clickAction));

        public void TrackUserResearchShown() => Track(UserResearchEvents.userresearch_shown);
        public void TrackUserResearchClicked(string clickAction) => Track(UserResearchEvents.userresearch_clicked, ("click_action", clickAction));

        public void TrackWebView2RuntimeVersion(string version) => Track(WebView2RuntimeEvents.send_version, ("version", version));
        public void TrackWebCardButtonClicked(string triggeredBy, Guid trackingId) => Track(WebView2RuntimeEvents.card_clicked, ("triggered_by", triggeredBy), ("tracking_id", trackingId.ToString()));
        public void TrackWebCardShown(string triggeredBy, Guid trackingId) => Track(WebView2RuntimeEvents.card_shown, ("triggered_by", triggeredBy), ("tracking_id", trackingId.ToString()));
        public void TrackWebCardClosed(string triggeredBy, Guid trackingId) => Track(WebView2RuntimeEvents.card_closed, ("triggered_by", triggeredBy), ("tracking_id", trackingId.ToString()));

        /// <summary>
        /// The seconds since the process started, rounded, as the label's text and as the value;
        /// the precise time is logged when time measurement is on.
        /// </summary>
        public void TrackTimeSinceProcessStart(string action)
        {
            TimeSpan preciseTime = ProcessStartupInfo.TimeSinceProcessStart;
            int seconds = (int)Math.Round(preciseTime.TotalSeconds, MidpointRounding.AwayFromZero);
            Track(action, (nameof(GA4Analytics.Enums.EventParameter.label), preciseTime.ToAnalyticsInterval()), (nameof(GA4Analytics.Enums.EventParameter.value), seconds));

            if (logTimeMeasurement)
            {
                logger?.LogInfo($"{action} - {preciseTime.ToAnalyticsInterval()} ({preciseTime.TotalMilliseconds} milliseconds)");
            }
        }

        public void TrackMainWindowOpened(bool? opensDocumentsInTabs) => Track("main_window_opened", ("opens_documents_in_tabs", YesNo(opensDocumentsInTabs)));

        public void TrackWordDocumentLoadCompleted(long documentLoadDurationMs, long firstPageShownDurationMs, long? documentSizeBytes, int? pageCount, int? paragraphCount) =>
            Track(PerformanceEvents.WordDocumentLoadCompleted, (nameof(GA4Analytics.Enums.EventParameter.value), documentLoadDurationMs),
                (PerformanceEventParameters.FirstPageShownDurationMs, firstPageShownDurationMs), (PerformanceEventParameters.DocumentSizeBytes, documentSizeBytes),
                (PerformanceEventParameters.PageCount, pageCount), (PerformanceEventParameters.ParagraphCount, paragraphCount));

        public void TrackReadModeLaunched(string triggeredBy) => Track(ReadModeEvents.read_mode_launch, ("triggered_by", triggeredBy));

        public void TrackAddLinkBegin(AddLinkUserFlowData userFlowData) =>
            Track(AddLinkEvents.editlink_begin, ("tracking_id", userFlowData?.TrackingId.ToString()), ("triggered_by", userFlowData?.TriggeredBy));
        public void TrackAddLinkLaunch(AddLinkUserFlowData userFlowData) =>
            Track(AddLinkEvents.editlink_launch, ("tracking_id", userFlowData?.TrackingId.ToString()), ("triggered_by", userFlowData?.TriggeredBy));

        public void TrackFlattenWarningShown(FlattenWarningUserFlowData userFlowData) => Track(PopupEvents.popup_shown, FlattenWarning(userFlowData));
        public void TrackFlattenWarningClicked(FlattenWarningUserFlowData userFlowData, string action, string option) =>
            Track(PopupEvents.popup_clicked, FlattenWarning(userFlowData).Concat(new[] { ("click_action", (object)action), ("options", option) }).ToArray());

        public void TrackSurveyDuringUsageShown(string triggeredBy) => Track(SurveyDuringUsageEvents.surveyusage_shown, ("triggered_by", triggeredBy));
        public void TrackSurveyDuringUsageClicked(string action) => Track(SurveyDuringUsageEvents.surveyusage_clicked, ("click_action", action));

        public void TrackAdClicked(string domain) => Track(AdsEvents.adbanner_open_link, ("domain", domain));
        public void TrackAddShown(string domain) => Track(AdsEvents.adbanner_shown, ("domain", domain));

        public void TrackAppStart(int isInstallDataAutoGenerated, bool isMsiAppDetected, bool isMsiRedirect) =>
            Track(SystemEvents.app_start, InstallEvent(isInstallDataAutoGenerated, isMsiAppDetected, isMsiRedirect));
        public void TrackFirstOpen(int isInstallDataAutoGenerated, bool isMsiAppDetected, bool isMsiRedirect) =>
            Track(SystemEvents.cust_first_open, InstallEvent(isInstallDataAutoGenerated, isMsiAppDetected, isMsiRedirect));

        public void TrackHomeBannerShown() => Track(HomeBannerEvents.homebanner_shown);
        public void TrackHomeBannerClicked(string url) => Track(HomeBannerEvents.homebanner_clicked, ("url", url));

        public void TrackSignInBanderolShown() => Track(LoginEvents.SignInBanderolShown);
        public void TrackSignInBanderolClicked() => Track(LoginEvents.SignInBanderolClicked);

        public void TrackMigrationCleanupOffer(string trackingId, string screenName) => Track(MsiMigrationEvents.migration_cleanup_offer, ("tracking_id", trackingId), ("screen_name", screenName));
        public void TrackMigrationCleanupDecline(string trackingId, string screenName) => Track(MsiMigrationEvents.migration_cleanup_decline, ("tracking_id", trackingId), ("screen_name", screenName));
        public void TrackMigrationCleanupStart(string trackingId, string screenName) => Track(MsiMigrationEvents.migration_cleanup_start, ("tracking_id", trackingId), ("screen_name", screenName));

        public void TrackPageView(string pageName) => Track(SystemEvents.page_view, ("page_location", AnalyticsPageLocation.Create(pageName)), ("page_title", pageName));

        public void TrackAIPromoFreeShown(string triggeredBy) => Track(AIPromoEvents.AIPromoFreeShown, ("triggered_by", triggeredBy));
        public void TrackAIPromoFreeClicked(string triggeredBy) => Track(AIPromoEvents.AIPromoFreeClicked, ("triggered_by", triggeredBy));

        /// <summary>
        /// One parameter an extension, naming the program that opens it by default.
        /// </summary>
        public void TrackDefaultAppExtension(IReadOnlyDictionary<string, string> extensionNameDefaultExeMap, bool isFirstOpen) =>
            Track(DefaultAppExtensionEvents.default_apps, extensionNameDefaultExeMap.Select(pair => (pair.Key, (object)pair.Value))
                .Append(("is_first_open", YesNo(isFirstOpen))).ToArray());

        public void TrackApplicationThemeApplied(QuareFen.Wpf.Themes.ApplicationTheme theme, QuareFen.Wpf.Themes.UserPreferenceThemeMode userPreferenceThemeMode, QuareFen.Wpf.Themes.ThemeChangeTrigger source) =>
            Track(ThemeEvents.theme_applied, (ThemeEventParameters.theme, theme.ToString()), (ThemeEventParameters.theme_user_preference, userPreferenceThemeMode.ToString()),
                (ThemeEventParameters.trigger, source.ToEventParameterValue()));
        public void TrackDocumentThemeApplied(QuareFen.Wpf.Themes.ApplicationTheme themeDocument, QuareFen.Wpf.Themes.ApplicationTheme themeApplication, QuareFen.Wpf.Themes.DocumentThemeChangeTrigger source) =>
            Track(ThemeEvents.theme_document_applied, (ThemeEventParameters.theme_document, themeDocument.ToString()), (ThemeEventParameters.theme_application, themeApplication.ToString()),
                (ThemeEventParameters.trigger, source.ToEventParameterValue()));

        public void TrackCompareDocuments(CompareAction action, bool? formatting = null, bool? caseChanges = null, bool? tables = null, string errorMessage = null) =>
            Track(CompareEvents.compare_documents.ToString(), ("action", action.ToString()), (CompareParams.formatting.ToString(), YesNo(formatting)),
                (CompareParams.case_changes.ToString(), YesNo(caseChanges)), (CompareParams.tables.ToString(), YesNo(tables)), (CompareParams.error_message.ToString(), errorMessage));

        public void TrackRecordFeedback(string action, bool? hasFile = null, bool? hasEmail = null, bool? sentSuccessfully = null) =>
            Track(RecordFeedbackEvents.RecordFeedback, ("action", action), (RecordFeedbackParams.HasFile, YesNo(hasFile)), (RecordFeedbackParams.HasEmail, YesNo(hasEmail)),
                (RecordFeedbackParams.SentSuccessfully, YesNo(sentSuccessfully)));

        public void TrackSwitchToWebView() => Track(WebViewEvents.switch_to_web_view);
        public void TrackShellContextMenuAction(string triggeredBy) => Track(ShellContextMenuEvents.context_menu_action, ("triggered_by", triggeredBy));
        public void TrackNotification(string type, string action, string folder, string fileType) =>
            Track(NotificationEvents.notification, ("type", type), ("action", action), ("folder", folder), ("file_type", fileType));

        public void TrackTranslateViewShown() => Track(TranslateEvents.translate_view);
        public void TrackTranslateClicked(int wordCount, long fileSizeBytes, bool overLimit) =>
            Track(TranslateEvents.translate_clicked, (TranslateParams.word_count, wordCount), (TranslateParams.file_size_bytes, fileSizeBytes), (TranslateParams.over_limit, YesNo(overLimit)));
        public void TrackTranslateResult(bool success, string errorCode, int chargedCharacters, int exceededWords, bool exceededLimit) =>
            Track(TranslateEvents.translate_result, (TranslateParams.success, YesNo(success)), (TranslateParams.error_code, errorCode), (TranslateParams.character_count, chargedCharacters),
                (TranslateParams.exceeded_words, exceededWords), (TranslateParams.exceeded_limit, YesNo(exceededLimit)));
        public void TrackTranslateResult(bool success, string errorCode, int chargedCharacters) =>
            Track(TranslateEvents.translate_result, (TranslateParams.success, YesNo(success)), (TranslateParams.error_code, errorCode), (TranslateParams.character_count, chargedCharacters));

        public void TrackAiParaphraserClick(string language, int wordCount, int tokenCount) => TrackAiClick(AIAssistantEvents.ai_assistant_paraphrase, language, wordCount, tokenCount);
        public void TrackAiParaphraserResult(bool success, string errorMessage, string lang) => TrackAiResult(AIAssistantEvents.ai_assistant_paraphrase_result, success, errorMessage, lang);
        public void TrackAiFixGrammarClick(string language, int wordCount, int tokenCount) => TrackAiClick(AIAssistantEvents.ai_assistant_fix_grammar, language, wordCount, tokenCount);
        public void TrackAiFixGrammarResult(bool success, string errorMessage, string lang) => TrackAiResult(AIAssistantEvents.ai_assistant_fix_grammar_result, success, errorMessage, lang);

        private void TrackAiClick(string name, string language, int wordCount, int tokenCount) =>
            Track(name, (AIAssistantParams.language, language), (AIAssistantParams.word_count, wordCount), (AIAssistantParams.token_count, tokenCount));

        private void TrackAiResult(string name, bool success, string errorMessage, string language) =>
            Track(name, (AIAssistantParams.success, YesNo(success)), (AIAssistantParams.error_message, errorMessage), (AIAssistantParams.language, language));

        /// <summary>
        /// The client-side outcome that follows a purchase: a trial, a subscription without one, or a
        /// one-time purchase.
        /// </summary>
        private void TrackPurchaseKind(GA4UserFlowData userFlowData, string inApp, bool isSubscription, bool hasTrial) =>
            Track(hasTrial ? PurchaseEvents.start_trial_client : isSubscription ? PurchaseEvents.subscribe_no_trial_client : PurchaseEvents.one_time_purchase_client,
                userFlowData, ("in_app", inApp));

        private void Track(string name, GA4UserFlowData userFlowData, params (string Name, object Value)[] parameters) =>
            Track(name, new (string, object)[]
            {
                ("tracking_id", userFlowData?.TrackingId.ToString()),
                ("triggered_by", userFlowData?.TriggeredBy),
                ("hint_type", userFlowData?.HintType),
                ("screen_name", userFlowData?.ScreenName),
                ("flow", userFlowData?.Flow),
            }.Concat(parameters).ToArray());

        /// <summary>
        /// A later value replaces an earlier one of the same name unless it is null; a parameter with
        /// no value is left out when the event is built.
        /// </summary>
        private void Track(string name, params (string Name, object Value)[] parameters)
        {
            if (analyticsTracker == null)
            {
                return;
            }

            var eventParameters = new Dictionary<string, object>();
            foreach (var (parameterName, value) in parameters)
            {
                if (value != null || !eventParameters.ContainsKey(parameterName))
                {
                    eventParameters[parameterName] = value;
                }
            }

            analyticsTracker.TrackEvent(name, eventParameters);
        }

        private static (string, object)[] Popup(PopupShownUserFlowData data) => new (string, object)[]
        {
            ("tracking_id", data?.TrackingId.ToString()), ("triggered_by", data?.TriggeredBy), ("screen_name", data?.ScreenName),
            ("hint_type", data?.HintType), ("user_type", data?.UserType),
        };

        private static (string, object)[] FlattenWarning(FlattenWarningUserFlowData data) => new (string, object)[]
        {
            ("tracking_id", data?.TrackingId.ToString()), ("triggered_by", data?.TriggeredBy), ("hint_type", data?.HintType),
            ("label", data?.Label), ("user_type", data?.UserType),
        };

        private static (string, object)[] InstallEvent(int isInstallDataAutoGenerated, bool isMsiAppDetected, bool isMsiRedirect) => new (string, object)[]
        {
            ("is_install_data_auto_generated", isInstallDataAutoGenerated), ("is_msi_app_detected", YesNo(isMsiAppDetected)), ("is_msi_redirect", YesNo(isMsiRedirect)),
        };

        private static string Join(IEnumerable<string> values) => values == null ? null : string.Join(",", values);

        private static string YesNo(bool? value) => value == null ? null : value.Value ? "yes" : "no";
    }
}
