/*
 * Collects the category, action, label, referrer and trigger strings the app reports, and sends
 * events through two separately configured GoogleAnalytics trackers, a main one and a web one.
 * Init must run once before any tracking call. It stores the module string, the premium provider,
 * the referrer, the A/B test group source and the channel source in static fields, then creates
 * and initializes both trackers. TrackEvent queues its work on the WPF dispatcher, copies the
 * caller's dimensions and fills in referrer, A/B group, channel, module and premium status only
 * where the caller left them out; failures are logged, not thrown. TrackWebEvent runs at once on
 * the calling thread and adds only referrer and A/B group. SetReferrer may change the shared
 * referrer at any time, and later events pick it up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using QuareFen.Logging;
using Log = QuareFen.Logging.Log;
using MiraLor.AppMode;
using MiraLor.Logging;
using MiraLor.TagManager.Providers.ABTests;

namespace MiraLor.Utils.Analytics
{
    /// <summary>
    /// Every member is static, so the whole process shares one pair of trackers and one set of
    /// dimension sources. Calling Init again replaces the trackers and sources for every later
    /// event.
    /// </summary>
    public class MSAnalytics
    {
        /// <summary>
        /// Set by Init and read each time a queued TrackEvent runs, as the MODULE dimension unless
        /// the caller already supplied one. The private setter means only this class changes it.
        /// </summary>
        public static string ModuleString { get; private set; }

        #region Constants

        /// <summary>
        /// The strings below are sent exactly as written, in the category, action or label slot of
        /// an event. Because they are const, each value is copied into every compiled caller, so a
        /// change reaches another assembly only after that assembly is rebuilt.
        /// </summary>
        public const string StartTrialSubCategory = "Start Trial";
        public const string UpgradeSubCategory = "Upgrade";

        public const string ViewSubAction = "View";
        public const string ButtonClickSubAction = "Button Click";
        public const string SuccessSubAction = "Success";
        public const string ClosedSubAction = "Closed";
        public const string SubscribeButtonSubAction = "SubscribeButton";

        /// <summary>
        /// These plain category names are passed as the category argument of TrackEvent or
        /// TrackWebEvent. Some contain spaces, dots or hyphens; those characters are part of the
        /// value and are sent unchanged.
        /// </summary>
        public const string CATEGORY_BUY_PREMIUM = "BuyPremium";
        public const string CATEGORY_LOGIN = "Login";
        public const string CATEGORY_SYSTEM_EVENTS = "SystemEvents";
        public const string CATEGORY_UPDATE = "Update";
        public const string CATEGORY_PRINT = "Print";
        public const string CATEGORY_ACTIVATE_PREMIUM = "ActivatePremiumAccount";
        public const string CATEGORY_PROMOTIONS = "Promotions";
        public const string CATEGORY_TRIAL_DIALOG = "TrialDialog";
        public const string CATEGORY_INSERT_ONLINE_PICTURE = "InsertOnlinePicture";
        public const string CATEGORY_VIEW_MODE = "ViewMode";
        public const string CATEGORY_RATE_PRODUCT = "RateProduct";
        public const string CATEGORY_GOPREMIUM_DIALOG = "GoPremiumDialog";
        public const string CATEGORY_PREMIUM_FEATURES = "PremiumFeatures";
        public const string CATEGORY_OPERATING_SYSTEM_VERSION = "OperatingSystemVersion";
        public const string CATEGORY_OS_VERSION_AUTOUPDATE = "OsVersionAutoUpdate";
        public const string CATEGORY_SHEETS_PIVOT_TABLES = "SheetsPivotTables";
        public const string CATEGORY_OPEN_FILE = "Open File";
        public const string CATEGORY_SAVE_AS = "Save As";
        public const string CATEGORY_OPEN_TEMPLATE = "Open Template";
        public const string CATEGORY_TIP_OF_THE_DAY_TRIAL = "Tip of the day: Trial";
        public const string CATEGORY_TIP_OF_THE_DAY_UPGRADE = "Tip of the day: Upgrade";
        public const string CATEGORY_TIME_MEASUREMENT = "Time measurement";
        public const string CATEGORY_TELREZO_WINDOWS = "TelreZo Windows";
        public const string CATEGORY_IN_APP_BILLING = "In-app billing";
        public const string CATEGORY_PDF_READER_MONETZATION = "PDF Reader Monetization";
        public const string CATEGORY_DOCUMENTS_MAILINGS = "Documents Mailings";
        public const string CATEGORY_FALLBACK_DIALOG = "FallbackDialog";
        public const string CATEGORY_WINBACK = "WinbackPromotions";
        public const string CATEGORY_APP_USAGE = "App.Usage";

        /// <summary>
        /// These are composite format strings for string.Format, with one argument placed after a
        /// dot. For example, formatting this one with "Save" gives "Monetization Dialogs.Save".
        /// </summary>
        public const string CATEGORY_MONETZATION_DIALOGS = "Monetization Dialogs.{0}";
        public const string CATEGORY_INAPP_CART = "In-app Cart.{0}";

        /// <summary>
        /// Here the placeholder comes first: an argument of "Docs" yields "Docs.App.Conversion
        /// Window".
        /// </summary>
        public const string CATEGORY_CONVERSION_WINDOW = "{0}.App.Conversion Window";

        public const string CATEGORY_WINBACK_CUSTOMER = "winback-customer";

        public const string CATEGORY_ONBOARDING = "OnBoarding";

        public const string CATEGORY_AUTO_SAVE = "AutoSave";

        public const string CATEGORY_SHARE = "Share";
        public const string CATEGORY_CREATE = "Create";
        public const string CATEGORY_CREATE_PDF = "CreatePDF";

        public const string CATEGORY_LIBRARY = "Library";

        /// <summary>
        /// These onboarding actions pair by name with the label formats that follow, and each of
        /// those formats takes one argument.
        /// </summary>
        public const string ACTION_ONBOARDING_VIEW = "OnBoardingView";
        public const string ACTION_ONBOARDING_CLOSE = "OnBoardingClose";
        public const string ACTION_ONBOARDING_BUTTONCLICK = "OnBoardingButtonClick";

        /// <summary>
        /// Each label format puts its argument before a fixed suffix, so "Intro" becomes
        /// "Intro.View". The close suffix is upper case, as in "Intro.CLOSE", and the button-click
        /// formats append the button text with its spaces kept.
        /// </summary>
        public const string LABEL_ONBOARDING_VIEW = "{0}.View";
        public const string LABEL_ONBOARDING_CLOSE = "{0}.CLOSE";
        public const string LABEL_ONBOARDING_BUTTONCLICK_GOTIT = "{0}.Got It";
        public const string LABEL_ONBOARDING_BUTTONCLICK_NEXT = "{0}.Next";
        public const string LABEL_ONBOARDING_BUTTONCLICK_LEARNMORE = "{0}.Learn more";

        /// <summary>
        /// Most dialog type formats take one argument after a dot. The two winback formats take
        /// two: "WinbackDialog.{0}.{1}" with "A" and "B" gives "WinbackDialog.A.B". Passing only
        /// one argument to those makes string.Format throw a FormatException.
        /// </summary>
        public const string DIALOG_TYPE_FORMAT_PREMIUM_FEATURE = "Premium Feature.{0}";
        public const string DIALOG_TYPE_FORMAT_TIP_OF_THE_DAY = "Tip of the Day.{0}";
        public const string DIALOG_TYPE_FORMAT_GO_PREMIUM = "Go Premium.{0}";
        public const string DIALOG_TYPE_FORMAT_GO_PREMIUM_TRIAL = "Go Premium Trial.{0}";
        public const string DIALOG_TYPE_FORMAT_MULTIPLE_PLANS = "MultiplePlansDialog.{0}";
        public const string DIALOG_TYPE_FORMAT_ONE_STEP_PLANS_TABLE = "OneStepPlansTable.{0}";
        public const string DIALOG_TYPE_FORMAT_WINBACK = "WinbackDialog.{0}.{1}";
        public const string BANDEROL_TYPE_FORMAT_WINBACK = "WinbackBanderol.{0}.{1}";
        public const string DIALOG_TYPE_FORMAT_CROSS_OFFER_DIALOG = "CrossOfferDialog.{0}";
        public const string DIALOG_TYPE_FORMAT_PERSONAL_PROMO = "Personal Promo.{0}";


        /// <summary>
        /// This value differs from ACTION_START_SESSION ("StartSession") only by the space, so the
        /// two are reported as distinct actions.
        /// </summary>
        public const string ACTION_APP_USAGE_START_SESSION = "Start Session";

        public const string ACTION_UPGRADE_OFFER = "UpgradeOffer";
        /// <summary>
        /// This has the same value as UpgradeSubCategory and LABEL_UPGRADE. The three can only be
        /// told apart by whether they are sent as category, action or label.
        /// </summary>
        public const string ACTION_UPGRADE = "Upgrade";
        public const string ACTION_LoginDialogDisplayed = "LoginDialogDisplayed";
        public const string ACTION_LoginDialogClosed = "LoginClosed";
        public const string ACTION_LOGIN = "Login";
        public const string ACTION_SIGN_UP = "Sign up";
        public const string ACTION_START_SESSION = "StartSession";
        public const string ACTION_KEEP_ALIVE_SESSION = "KeepAliveSession";
        public const string ACTION_END_SESSION = "EndSession";
        public const string ACTION_PRINT_WITH_WATERMARK = "PrintWithWatermark";
        public const string ACTION_PRINT_WITHOUT_WATERMARK = "PrintWithoutWatermark";
        public const string ACTION_I_HAVE_KEY = "IHaveKey";
        public const string ACTION_ACTIVATE_DIALOG_DISPLAYED = "ActivateDialogDisplayed";
        public const string ACTION_ACTIVATE_DIALOG_CLOSED = "ActivateDialogClosed";
        public const string ACTION_ACTIVATE_WITH_KEY_CLICKED = "ActivateWithKeyClicked";
        public const string ACTION_ACTIVATE_WITH_KEY_SUCCEEDED = "ActivateWithKeySucceeded";
        public const string ACTION_ACTIVATE_WITH_KEY_FAILED = "ActivateWithKeyFailed";
        public const string ACTION_CLOSE_GOPREMIUM_DIALOG = "CloseGoPremiumDialog";
        public const string ACTION_SIGNIN_GOPREMIUM_DIALOG = "SignInFromGoPremiumDialog";
        public const string ACTION_GOPREMIUM_DIALOG_DISPLAYED = "GoPremiumDialogDisplayed";
        public const string ACTION_UPGRADE_BUTTON_CLICKED = "UpgradeButtonClicked";
        public const string ACTION_ACCOUNT_LINKING_FAILED = "MSAccountLinkingFailed";
        public const string ACTION_ACCOUNT_LINKING_SUCCEEDED = "MSAccountLinkedSuccessfuly";
        public const string ACTION_PURCHASE_SUCCEEDED = "PurchasedSuccessfully";
        public const string ACTION_TRIAL_STARTED = "TrialStartedSuccessfully";
        public const string ACTION_UPGRADE_BANDEROL_DISPLAYED = "UpgradeBanderolDisplayed";
        public const string ACTION_PURCHASE_FAILED = "PurchaseFailed";
        public const string ACTION_START_TRIAL_FAILED = "StartTrialFailed";
        public const string ACTION_START_TRIAL_BUTTON_CLICKED_TRIAL_BANDEROL = "StartTrialButtonClickedTrialBanderol";
        public const string ACTION_START_TRIAL_BUTTON_CLICKED_TRIAL_DIALOG = "StartTrialButtonClickedTrialDialog";
        public const string ACTION_TRIAL_DIALOG_CLOSED = "TrialDialogClosed";
        public const string ACTION_I_HAVE_KEY_TRIAL_DIALOG = "IHaveKeyTrialDialog";
        public const string ACTION_I_HAVE_KEY_GO_PREMIUM = "IHaveKeyGoPremium";
        public const string ACTION_COMMENT_EDITED = "CommentEditedAction";
        public const string ACTION_TRIAL_BANDEROL_DISPLAYED = "StartTrialBanderolDisplayed";
        public const string ACTION_UPGRADE_BANDEROL_BUTTON_CLICKED = "UpgradeBanderolButtonClicked";
        public const string ACTION_PERSONAL_PROMO_DIALOG_DISPLAYED = "PersonalPromoDisplayed";
        public const string ACTION_PERSONAL_PROMO_DIALOG_UPGRADE_CLICKED = "PersonalPromoUpgradeClicked ";
        public const string ACTION_SIGN_IN_CLICKED = "SignInClicked";
        public const string ACTION_SIGN_IN_SUCCEEDED = "SignInSucceeded";
        public const string ACTION_ACTIVATION_WITH_KEY_AND_CONTINUE_TO_SIGN_IN_CLICKED = "ActivationWithKeyAndContinueToSignInClicked";
        public const string ACTION_ACTIVATION_WITH_KEY_SIGN_IN_SUCCEEDED = "ActivatedWithKeyAndSignInSucceeded";
        public const string ACTION_AUTOLOGINATTEMPTFROM = "AutoLoginAttemptFrom";
        public const string ACTION_SINGLESIGNIN = "SingleSignOn.AutoLogin";
        public const string ACTION_SINGLESIGNOUT = "SingleSignOn.AutoLogOut";
        public const string ACTION_SINGLESIGNSWITCHACCOUNT = "SingleSignOn.SwitchAccout";
        public const string ACTION_SAVE_AS = "SaveAs";
        public const string ACTION_FALLBACK_DIALOG_VIEW = "FallbackDialog.View";
        public const string ACTION_FALLBACK_DIALOG_CLOSED = "FallbackDialog.Closed";
        public const string ACTION_FALLBACK_DIALOG_BUTTON_CLICKED = "BuyButton.Clicked";
        public const string ACTION_PREMIUM_FEATURE_VIEW = "PremiumFeature.View";
        public const string ACTION_PREMIUM_FEATURE_CLOSE = "PremiumFeature.Close";
        public const string ACTION_PREMIUM_FEATURE_BUTTON_CLICK = "PremiumFeature.Button Click";

        public const string LABEL_OFFICESUITE = "OfficeSuite";
        public const string LABEL_WEB = "Web";

        public const string ACTION_START_SILENT_UPDATE = "StartSilentUpdate";
        public const string ACTION_START_MANUAL_UPDATE = "StartManualUpdate";
        public const string ACTION_UPDATED_SUCCESSFULLY = "UpdatedSuccessfully";
        public const string ACTION_UPDATE_FAILED = "UpdateFailed";
        public const string ACTION_UPDATE_CANCELED = "UpdateCanceled";
        public const string ACTION_SHOW_PROMO_DIALOG = "ShowPromoDialog";

        public const string ACTION_SHOW_PROMO_MOBILEPROMO = "MobilePromo";

        public const string CLICKED_BY_RIBBONBUTTON = "IconClick";
        public const string CLICKED_BY_AUTODISPLAY = "SessionResume";

        public const string LABEL_MOBILEPROMO_VIEW = "MobileDialog.View";
        public const string LABEL_MOBILEPROMO_CLOSE = "MobileDialog.Close";
        public const string LABEL_MOBILEPROMO_CLOSE_GOTIT_CLICKED = "MobileDialog.GotIt";

        public const string ACTION_DOWNLOAD_NOTIFICATION = "DownloadNotification";
        public const string LABEL_DOWNLOAD_NOTIFICATION_VIEW = "DownloadNotification.View";
        public const string LABEL_DOWNLOAD_NOTIFICATION_CLOSE = "DownloadNotification.Close";
        public const string LABEL_DOWNLOAD_NOTIFICATION_DISMISS = "DownloadNotification.Dismiss";
        public const string LABEL_DOWNLOAD_NOTIFICATION_SETTINGSCLICKED = "DownloadNotification.SettingsClicked";
        public const string LABEL_DOWNLOAD_NOTIFICATION_FILEOPEN = "DownloadNotification.FileOpen";

        public const string ACTION_START_TRIAL_DIALOG = "StartTrialDialog";
        public const string ACTION_START_TRIAL_BUTTON_CLICKED = "StartTrialButtonClicked";
        public const string ACTION_SIGNIN_TRIAL_DIALOG = "SignInFromTrialDialog";
        public const string ACTION_CLICK_EDIT_FILE = "EditFileButtonClicked";

        public const string ACTION_APPLICATION_STARTUP_VIEW_MODE = "ApplicationStartupInViewMode";

        // for CATEGORY_INSERT_ONLINE_PICTURE, not for detecting if user is premium
        public const string ACTION_OPEN_ONLINE_PICTURES = "OpenOnlinePictureDialog";
        public const string ACTION_SEARCH_ONLINE_PICTURES = "SearchOnlinePictures";
        public const string ACTION_INSERT_ONLINE_PICTURES = "InsertOnlinePictures";

        public const string ACTION_UPDATE_TOAST_NOTIFICATION_DISPLAY_FAILED = "UpdateToastNotificationDisplayFailed";
        public const string ACTION_PROMO_NOTIFICATION_DISPLAY_FAILED = "PromoNotificationDisplayFailed";
        public const string ACTION_FILE_WITH_PIVOT_TABLES_LOADED = "FileWithPivotTablesLoaded";
        public const string ACTION_PIVOT_TABLE_FAILED_TO_LOAD = "PivotTableFailedToLoad";
        public const string ACTION_INSERT_PIVOT_TABLE = "InsertNewPivotTable";
        public const string ACTION_EDIT_PIVOT_TABLE = "EditPivotTable ";

        public const string ACTION_UPDATE_BANDEROL_DISPLAYED = "UpdateBanderolDisplayed";
        public const string ACTION_UPDATE_BANDEROL_BUTTON_CLICKED = "UpdateBanderolButtonClicked";
        public const string ACTION_UPDATE_BANDEROL_CLOSED = "UpdateBanderolClosed";

        public const string ACTION_ALREADY_PREMIUM_DIALOG_DISPLAYED = "Already Premium dialog displayed";

        public const string ACTION_START_LOADING_WEB_CART = "Start loading web cart";
        public const string ACTION_FINISH_LOADING_WEB_CART = "Finish loading web cart";
        public const string ACTION_CLOSE_WEB_CAR_WHILE_LOADING = "Close web cart while loading";
        public const string ACTION_CLOSE_WEB_CAR_AFTER_LOADING = "Close web cart after finish loading";

        public const string ACTION_WELCOME_DIALOG_DISPLAYED = "WelcomeDialogDisplayed";
        public const string ACTION_WELCOME_DIALOG_CLOSED = "WelcomeDialogClosed";
        public const string ACTION_WELCOME_DIALOG_CONTINUE_AS_FREE_CLICKED = "ContinueAsFreeClicked";

        public const string ACTION_SUBSCRIBE_BUTTON_CLICKED = "SubscribeButton.Clicked";

        /// <summary>
        /// The winback banderol and dialog actions use lower-case, hyphenated, dot-separated
        /// values, and they are sent exactly as written, so case and hyphens are part of the
        /// reported name.
        /// </summary>
        public const string ACTION_WINBACK_BANDEROL_BUTTON_CLICKED = "banderol.extend-license";
        public const string ACTION_WINBACK_BANDEROL_CLOSED = "banderol.closed";
        public const string ACTION_WINBACK_BANDEROL_VIEW = "banderol.view";

        public const string ACTION_WINBACK_DIALOG_EXTEND_LICENSE = "renew-license.extend-license";
        public const string ACTION_WINBACK_DIALOG_NOT_NOW = "renew-license.not-now";
        public const string ACTION_WINBACK_DIALOG_CLOSED = "renew-license.closed";

        public const string ACTION_AUTOSAVE_ON_FOR_DRIVE_FILE = "AutoSaveOnForDriveFile";
        public const string ACTION_AUTOSAVE_ON_TO_OFF_FOR_DRIVE_FILE = "AutoSaveOnToOffForDriveFile";
        public const string ACTION_AUTOSAVE_TOGGLE_CLICK = "AutoSaveToggle.Click";
        public const string ACTION_AUTOSAVE_TOGGLE_DIALOG_ERROR = "AutoSaveToggle.Dialog.Error";

        public const string ACTION_HOME_TAB_BUTTON_CLICKED = "HomeTabButton.Clicked";
        public const string ACTION_HOME_TAB_DROPDOWN_COPY_SHAREABLE_LINK_CLICKED = "HomeTabDropdown.CopyShearableLink.Clicked";
        public const string ACTION_HOME_TAB_DROPDOWN_EMAIL_AS_ATTACHMENT_CLICKED = "HomeTabDropdown.EmailAsAttachment.Clicked";
        public const string ACTION_HOME_TAB_DROPDOWN_ZIP_AND_EMAIL_AS_ATTACHMENT_CLICKED = "HomeTabDropdown.ZipAndEmailAsAttachment.Clicked";

        public const string ACTION_QUICK_SAVE_VIEW = "QuickSave.View";
        public const string ACTION_QUICK_SAVE_CANCEL = "QuickSave.Cancel";
        public const string ACTION_QUICK_SAVE_OK = "QuickSave.Ok";

        public const string CLICKED_BY_WelcomeDialog = "WelcomeDialog";
        /// <summary>
        /// This has the same value as CATEGORY_PRINT, so a receiver can tell the two apart only by
        /// the slot or dimension they arrive in.
        /// </summary>
        public const string CLICKED_BY_Print = "Print";
        public const string CLICKED_BY_GoPremiumExpired = "GoPremiumExpired";
        public const string CLICKED_BY_FileMenuAccount = "Account";
        public const string CLICKED_BY_FileMenuUpgrade = "File Menu";
        public const string CLICKED_BY_FileMenuAbout = "About";
        public const string CLICKED_BY_TitleBar = "TitleBar";
        public const string CLICKED_BY_AppStart = "App Start";
        public const string CLICKED_BY_ExportPDFToWord = "ExportPDFToWord";
        public const string CLICKED_BY_ExportPDFToExcel = "ExportPDFToExcel";
        public const string CLICKED_BY_ExportPDFToEPub = "ExportPDFToEPub";
        public const string CLICKED_BY_ExportPDFToWordOneOff = "ExportPDFToWordOneOff";
        public const string CLICKED_BY_ExportPDFToExcelOneOff = "ExportPDFToExcelOneOff";
        public const string CLICKED_BY_ExportPDFToEPubOneOff = "ExportPDFToEPubOneOff";
        public const string CLICKED_BY_FileMenu = "FileMenu";
        public const string CLICKED_BY_ManageAccount = "ManageAccount";
        public const string CLICKED_BY_RemoveWatermark = "RemoveWatermark";
        public const string CLICKED_BY_EditPDFDocument = "EditPDFDocument";
        public const string CLICKED_BY_GoPremiumDialog = "GoPremiumDialog";
        public const string CLICKED_BY_InsertOnlinePicture = "InsertOnlinePicture";
        public const string CLICKED_BY_EvdeRelMandatoryKeySubscriptionDialog = "EvdeRelMandatoryKeySubscriptionDialog";
        public const string CLICKED_BY_EvdeRelMandatoryLogin = "EvdeRelMandatoryLogin";
        public const string CLICKED_BY_ProtectDocument = "ProtectDocument";
        public const string CLICKED_BY_TrackChanges = "TrackChanges";
        public const string CLICKED_BY_ChangeTheme = "ChangeTheme";
        public const string CLICKED_BY_PaintFormater = "PaintFormater";
        public const string CLICKED_BY_MSDrive = "MSDrive";
        public const string CLICKED_BY_ActivateWithKeyDialog = "ActivateWithKeyDialog";
        public const string CLICKED_BY_EDITPDFBUTTON = "EditPdfButton";
        public const string CLICKED_BY_PDF_EXTRA_BANNER = "PdfExtraBanner";
        public const string CLICKED_BY_AUTO_ACTIVATION = "AutoActivation";
        public const string CLICKED_BY_AGITATION_BAR = "AgitationBar";
        public const string CLICKED_BY_MULTIPLE_PLANS_DIALOG = "MultiplePlansDialog";
        public const string CLICKED_BY_WELCOME_SCREEN = "WelcomeScreen";
        public const string CLICKED_BY_EXTEND_PREMIUM_DIALOG = "ExtendPremiumDialog";
        public const string CLICKED_BY_SyncIssues = "SyncIssues";
        public const string CLICKED_BY_Startup = "Startup";

        public const string CLICKED_BY_PremiumFeaturesDialog = "PremiumFeaturesDialog";
        public const string CLICKED_BY_TrialStartDialog = "TrialStartDialog";
        public const string CLICKED_BY_TrialBanderol = "Banderol";
        public const string CLICKED_BY_ViewModeBanderol = "ViewModeBanderol";
        public const string CLICKED_BY_TrialDialog = "TrialDialog";


        public const string ACTION_CLOSE_RATE_PRODUCT_DIALOG = "CloseRateProductDialog";
        public const string ACTION_RATE_PRODUCT = "RateProduct";
        public const string ACTION_RATE_PRODUCT_SEND_FEEDBACK = "SendFeedback";
        public const string ACTION_RATE_PRODUCT_LATER = "RateProductLater";
        public const string ACTION_RATE_PRODUCT_DIALOG_DISPLAYED = "RateDialogDisplayed";

        public const string ACTION_MAIN_WINDOW_INITIALIZED = "MainWindowInitialized";
        public const string ACTION_MAIN_WINDOW_CREATING = "MainWindowCreating";
        public const string ACTION_MAIN_WINDOW_OPENED = "MainWindowOpened";

        public const string LABEL_PREFERENCES = "Preferences";
        public const string LABEL_TOP_BAR = "Top bar";
        public const string LABEL_RECENT_FILES = "Recent files";
        public const string LABEL_SYNCING = "Syncing";
        public const string LABEL_UPGRADE = "Upgrade";
        public const string LABEL_ACCOUNT_SETUP = "Account setup";
        public const string LABEL_VERSION_HISTORY = "Version History";


        // Preferences
        public const string ACTION_START_ON_SYSTEM_STARTUP_REMOVED = "Start on system startup removed";

        // Top bar
        public const string ACTION_LOGOUT_CLICKED = "Logout clicked";
        public const string ACTION_MANAGE_ACCOUNT_CLICKED = "Manage Account clicked";

        // Recent files
        public const string ACTION_NEW_DOCUMENT_CLICKED = "New Document clicked";
        public const string ACTION_NEW_SPREADSHEET_CLICKED = "New Spreadsheet clicked";
        public const string ACTION_NEW_PRESENTATION_CLICKED = "New Presentation clicked";
        public const string ACTION_OPEN_WEB_DRIVE_CLICKED = "Open Web drive clicked";
        public const string ACTION_OPEN_FILE_EXPLORER_CLICKED = "Open File explorer clicked";
        public const string ACTION_OPTIONS_CLICKED = "Options clicked";
        public const string ACTION_EXIT_CLICKED = "Exit";
        public const string ACTION_OPEN_FILE_CLICKED = "Open clicked";
        public const string ACTION_VIEW_IN_FILE_EXPLORER_CLICKED = "View in file explorer clicked";
        public const string ACTION_VIEW_IN_WEB_CLICKED = "View in Web drive clicked";
        public const string ACTION_COPY_LINK_CLICKED = "Copy link clicked";
        //Syncing
        public const string ACTION_SYNCING_MANUALLY_PAUSED = "Syncing manually paused";
        public const string ACTION_SYNCING_MANUALLY_STARTED = "Syncing manually started";
        public const string ACTION_SYNCING_AUTOMATICALLY_PAUSED = "Syncing automatically paused";

        // Account setup
        public const string ACTION_ACCOUNT_SETUP_STARTED = "Start setup";
        public const string ACTION_ACCOUNT_SETUP_DIRECTORY_CHANGED = "Directory location changed";
        public const string ACTION_ACCOUNT_SETUP_DIRECTORY_CHANGE_CLICKED = "Change directory location clicked";
        public const string ACTION_ACCOUNT_SETUP_SWITCH_ACCOUNT_CLICKED = "Switch account clicked";
        public const string ACTION_ACCOUNT_SETUP_FINISH_SETUP = "Finish setup";
        public const string ACTION_ACCOUNT_SETUP_OPEN_FOLDER_CLICKED = "Open Folder clicked";
        public const string ACTION_ACCOUNT_SETUP_FAILED = "Setup failed";

        // Upgrade
        public const string ACTION_UPGRADE_CLICKED = "Upgrade clicked";


        // Version history
        public const string ACTION_OPEN_VERSION_HISTORY_CLICKED = "Open Version History";
        public const string ACTION_DOWNLOAD_PREVOUS_VERSION_CLICKED = "Download previous version";
        public const string ACTION_OPEN_LAST_VERSION_CLICKED = "Open latest version";
        public const string ACTION_RESTORE_PREVIOUS_VERSION_CLICKED = "Restore previous version";

        public const string ACTION_NOTIFICATIONS_MORE_PUBNUB = "Notifications.MorePubNub";

        public const string CLICKED_BY_Status_bar = "Status bar";
        public const string CLICKED_BY_Options = "Options";
        public const string CLICKED_BY_AccountMenu = "AccountMenu";
        public const string CLICKED_BY_Recent_files = "Recent files";
public const string CLICKED_BY_Preferences = "Preferences";
        public const string CLICKED_BY_FileSizeLimitCard = "File Size Limit Card";

        public const string ERROR_RESTART_EXPLORER = "Error on file explorer restart";

        #endregion Constants

        /// <summary>
        /// These strings are shaped for use as a referrer. Any non-blank string passed to Init or
        /// SetReferrer is attached to later events as the REFERRER dimension.
        /// </summary>
        public const string PDF_READER_GENERALDIALOGUE_REFERRER = "PDF_Reader_GeneralDialogue";
        public const string PDF_READER_PREMIUMDIALOGUE_REFERRER = "PDF_Reader_PremiumDialogue";
        public const string PDF_READER_BANNER_REFERRER = "PDF_Reader_Banner";

        public const string LABEL_PDF_EXTRA_BANNER = "PDF Extra banner";
        public const string LABEL_EDIT_PDF_BUTTON = "Edit PDF button";
        public const string LABEL_GENERAL_PDF_EXTRA_DIALOG = "General PDF Extra dialog";
        public const string LABEL_CURRENT_PREMIUM_PDF_EXTRA_DIALOG = "Current Premium OS users dialog ";

        public const string ACTION_PDF_EXTRA_BANNER_DISPLAYED = "Banner displayed";
        public const string ACTION_PDF_EXTRA_BANNER_CLOSED = "Banner closed";
        public const string ACTION_EDIT_PDF_BUTTON_CLICKED = "Toolbar button clicked";
        public const string ACTION_PDF_EXTRA_DIRECTLY_OPENED = "Direct open of PDF Extra";
        public const string ACTION_PDF_EXTRA_INTRODUCTION_DIALOG_DISPLAYED = "Dialog displayed";
        public const string ACTION_PDF_EXTRA_INTRODUCTION_DIALOG_DOWNLOAD_CLICKED = "Download clicked";
        public const string ACTION_PDF_EXTRA_INTRODUCTION_DIALOG_OPEN_CLICKED = "Open clicked";
        public const string ACTION_PDF_EXTRA_INTRODUCTION_DIALOG_CLOSED = "Dialog closed";
        public const string ACTION_PDF_EXTRA_INTRODUCTION_DIALOG_CONTACT_SUPPORT_CLICKED = "Contact Support clicked";

        public const string CLICKED_BY_Toolbar_button = "Toolbar Button";

        public const string CLICKED_BY_Automatic = "Automatic";

        public const string CLICKED_BY_Monetization_Card = "Homecard";

        public const string LABEL_WINBACK = "Winback";
        public const string LABEL_FREE_TRIAL = "FreeTrial";
        public const string LABEL_NO_TRIAL = "NoTrial";

        public const string ACTION_DOCUMENTS_MAILINGS_LABELS_CREATED = "Created labels file";
        public const string ACTION_DOCUMENTS_MAILINGS_INSERTED_ENVELOPE = "Inserted envelope";
        public const string ACTION_DOCUMENTS_MAILINGS_PRINTED_ENVELOPE = "Printed envelope";

        public const string ACTION_PREVIW_TEMPLATE = "PreviewTemplates";
        public const string LABEL_OPEN_PREVIW = "OpenPreview";
        public const string LABEL_CREATE_FROM_PREVIW = "CreateFromPreview";

        public const string ACTION_USER_HAS_GRAMMARLY_RUNNING = "Grammarly running";

        public const string ACTION_CREATE_FROM_TXT = "CreateFromTXT";
        public const string ACTION_CREATE_FROM_DOC = "CreateFromDOC";
        public const string ACTION_CREATE_FROM_XLS = "CreateFromXLS";
        public const string ACTION_CREATE_FROM_PPT = "CreateFromPPT";

        public const string ACTION_CONVERT_CREATE_FROM_IMAGES_CLICKED = "ConvertCreateFromImagesClicked";
        public const string ACTION_CONVERT_CREATE_FROM_OFFICE_DOCUMENTS_CLICKED = "ConvertCreateFromOfficeDocumentsClicked";
        public const string ACTION_CONVERT_CREATE_FROM_SCANNER_CLICKED = "ConvertCreateFromScannerClicked";
        public const string ACTION_CONVERT_CREATE_FROM_CLIPBOARD_IMAGE_CLICKED = "ConvertCreateFromClipboardImageClicked";

        public const string ACTION_FILE_CREATE_COMBINE_FILES_CLICKED = "FileCreateCombineFilesClicked";
        public const string ACTION_FILE_CREATE_FROM_BLANK_CLICKED = "FileCreateFromBlankClicked";
        public const string ACTION_FILE_CREATE_FROM_CLIPBOARD_IMAGE_CLICKED = "FileCreateFromClipboardImageClicked";
        public const string ACTION_FILE_CREATE_FROM_IMAGES_CLICKED = "FileCreateFromImagesClicked";
        public const string ACTION_FILE_CREATE_FROM_OFFICE_DOCUMENTS_CLICKED = "FileCreateFromOfficeDocumentsClicked";
        public const string ACTION_FILE_CREATE_FROM_SCANNER_CLICKED = "FileCreateFromScannerClicked";

        public const string ACTION_DOCUMENTS_UNKNOWN_XML_TAG = "UnknownDocxTag";

        /// <summary>
        /// The main tracker is created by Init and used only by TrackEvent. Before Init runs,
        /// TrackEvent's queued work fails inside its try block and the event is only logged.
        /// </summary>
        private static GoogleAnalytics analytics;
        /// <summary>
        /// The web tracker is created by Init and used only by TrackWebEvent. That method has no
        /// try block, so calling it before Init throws to the caller.
        /// </summary>
        private static GoogleAnalytics webAnalytics;

        /// <summary>
        /// Both trackers share this field. Init and SetReferrer set it, and it is left out of
        /// events while it is null, empty or whitespace.
        /// </summary>
        private static string referrer;

        /// <summary>
        /// This is the source of the A/B test group. Its ABTestGroup value is read again for every
        /// event, so a change in the group reaches the next event without re-initializing.
        /// </summary>
        private static IABTestGroup abTestGroup;

        /// <summary>
        /// This is the source of the channel dimension. Its Get is called on every TrackEvent and
        /// never by TrackWebEvent.
        /// </summary>
        private static DimensionChannel dimensionChannel;

        /// <summary>
        /// This may be null; GetIsPremium then reports "NA".
        /// </summary>
        private static IIsPremium isPremiumProvider;

        /// <summary>
        /// Must run before either Track method; it may run again, and each run replaces both
        /// trackers. Only the field assignments and the trackers' Init calls are guarded. A null
        /// config throws from the constructor calls straight to the caller, while a later failure
        /// is logged and can leave the trackers created but not initialized.
        /// </summary>
        public static void Init(
            IAnalyticsGeneralConfig config,
            IABTestGroup abTestGroup,
            DimensionChannel dimensionChannel,
            string moduleString,
            String referrer, IIsPremium isPremium)
        {
            // These two fields are stored before any step that can fail, so they keep their new
            // values even if a later step throws.
            ModuleString = moduleString;
            isPremiumProvider = isPremium;

            // The two string arguments name this tracker's session and queue. The web tracker
            // below gets the same names with a -Web suffix, so the two trackers never receive
            // equal names.
            analytics = new GoogleAnalytics(
                config.MSAnalyticsConfig,
                new MiraLor.Logging.Logger(),
                "CSharpAnalytics-MeasurementSession",
                "CSharpAnalytics-MeasurementQueue");

            webAnalytics = new GoogleAnalytics(
                config.WebAnalyticsConfig,
                new MiraLor.Logging.Logger(),
                "CSharpAnalytics-MeasurementSession-Web",
                "CSharpAnalytics-MeasurementQueue-Web");

            try
            {
                // The remaining sources are stored first inside the try, ahead of the version
                // lookup, so they are in place even when tracker initialization fails.
                MSAnalytics.referrer = referrer;
                MSAnalytics.abTestGroup = abTestGroup;
                MSAnalytics.dimensionChannel = dimensionChannel;

                // One version string is shared by both trackers.
                var appVersion = ApplicationUtils.GetApplicationVersion();
                analytics.Init(appVersion);

                // When the registry holds an installer analytics id, the web tracker is
                // initialized with it. Otherwise it gets the version alone, and the main tracker
                // never receives the id.
                if (new QuarefenRegistries().TryReadInstallerAnalyticsId(out var installerId))
                {
                    webAnalytics.Init(appVersion, installerId);
                }
                else
                {
                    webAnalytics.Init(appVersion);
                }
            }
            catch (Exception e)
            {
                // Only the stack trace is logged, not the exception message. Init then returns
                // normally, so its caller gets no sign that initialization failed.
                Log.WriteError("Could not initialize MS Analytics. Error: {0}", e.StackTrace);
            }
        }

        /// <summary>
        /// This replaces the referrer for both trackers. TrackEvent reads the field only when its
        /// queued work runs, so an event queued just before this call may already carry the new
        /// value.
        /// </summary>
        public static void SetReferrer(string referrer)
        {
            MSAnalytics.referrer = referrer;
        }

        /// <summary>
        /// Returns as soon as the work is queued; the event is built and sent later on the
        /// dispatcher's thread, and any exception there is logged instead of reaching the caller.
        /// custom may be null. Dimensions the caller supplies take precedence over every value
        /// filled in here.
        /// </summary>
        public static void TrackEvent(string action,
            string category,
            IReadOnlyDictionary<Dimension, string> custom = null,
            string label = null,
            int? value = null,
            bool nonInteraction = false)
        {
            // BeginInvoke does not wait for the action to run, so nothing about the send is known
            // when this method returns.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // The copy is taken when the queued work runs, not when TrackEvent is called,
                    // and the caller's dictionary is never modified. A null custom gives an empty
                    // dictionary, and writing into a fresh dictionary keeps the additions below
                    // from touching a read-only input.
                    var dimensions = custom?.ToDictionary(
                        pair => pair.Key,
                        pair => pair.Value) ?? new Dictionary<Dimension, string>();

                    // The order of these fill-in steps does not change the result, since each
                    // writes a different key and none overwrites an existing one.
                    AddReferrer(dimensions);
                    // abTestGroup is set by Init. Before that, this line throws, and the whole
                    // event is dropped and logged.
                    AddAbTestGroup(dimensions, abTestGroup.ABTestGroup);
                    var channel = dimensionChannel.Get();
                    // Empty strings are filtered here and whitespace-only strings by AddChannel: "
                    // " passes this test, but AddChannel then returns without adding it.
                    if (!string.IsNullOrEmpty(channel))
                    {
                        AddChannel(dimensions, channel);
                    }

                    // Module and premium status have no blank check, so these keys are always
                    // present. A null ModuleString is stored as a null value.
                    AddDimensionIfNotPresented(dimensions, Dimension.MODULE, ModuleString);
                    // For example, if the caller gives no IS_PREMIUM entry and no premium provider
                    // was passed to Init, the event carries "NA".
                    AddDimensionIfNotPresented(dimensions, Dimension.IS_PREMIUM, GetIsPremium());

                    // The tracker takes label before dimensions, whereas this method's own
                    // signature puts custom before label.
                    analytics.TrackEvent(action, category, label, dimensions, value, nonInteraction);
                }
                catch (Exception exception)
                {
                    Log.WriteError("MSAnalytics","Could not track event. Error: " + exception.StackTrace);
                }
            }));
        }

        /// <summary>
        /// Unlike TrackEvent, this builds and sends the event at once on the calling thread with no
        /// try block, so exceptions from the dimension sources or the web tracker reach the caller.
        /// Its parameters put label before custom. It adds only referrer and A/B group, never
        /// channel, module or premium status.
        /// </summary>
        public static void TrackWebEvent(string action,
            string category,
            string label = null,
            IReadOnlyDictionary<WebDimension, string> custom = null,
            int? value = null,
            bool nonInteraction = false)
        {
            // The caller's dictionary is copied so it stays untouched, and null becomes an empty
            // dictionary.
            var dimensions = custom?.ToDictionary(
                pair => pair.Key,
                pair => pair.Value) ?? new Dictionary<WebDimension, string>();

            AddWebReferrer(dimensions);
            AddWebAbTestGroup(dimensions, abTestGroup.ABTestGroup);

            webAnalytics.TrackEvent(action, category, label, dimensions, value, nonInteraction);
        }

        /// <summary>
        /// Adds the pair only when the key is missing, so a value already present, from the caller
        /// or an earlier step, always wins. For example, with MODULE="Sheets" supplied, a
        /// ModuleString of "Docs" is ignored. The enum constraint lets both Dimension and
        /// WebDimension dictionaries share this method.
        /// </summary>
        private static void AddDimensionIfNotPresented<T>(Dictionary<T, string> custom, T key, string value) where T : Enum
        {
            if (!custom.ContainsKey(key))
            {
                custom.Add(key, value);
            }
        }

        /// <summary>
        /// Null, empty or whitespace-only referrers are skipped, so the REFERRER key stays absent
        /// unless the caller set it.
        /// </summary>
        private static void AddReferrer(Dictionary<Dimension, string> custom)
        {
            if (string.IsNullOrWhiteSpace(referrer))
            {
                return;
            }

            AddDimensionIfNotPresented(custom , Dimension.REFERRER, referrer);
        }

        /// <summary>
        /// Applies the same rule as AddReferrer to the web dimension set, reading the same shared
        /// referrer field.
        /// </summary>
        private static void AddWebReferrer(Dictionary<WebDimension, string> custom)
        {
            if (string.IsNullOrWhiteSpace(referrer))
            {
                return;
            }

            AddDimensionIfNotPresented(custom ,WebDimension.REFERRER, referrer);
        }

        /// <summary>
        /// This runs only after TrackEvent's IsNullOrEmpty check, so this whitespace test is what
        /// filters channel strings made only of spaces.
        /// </summary>
        private static void AddChannel(Dictionary<Dimension, string> custom, string channel)
        {
            if (string.IsNullOrWhiteSpace(channel))
            {
                return;
            }

            AddDimensionIfNotPresented(custom ,Dimension.CHANNEL, channel);
        }

        /// <summary>
        /// The parameter shadows the static field of the same name. The value checked is the one
        /// passed in, which the caller reads from the group source.
        /// </summary>
        private static void AddAbTestGroup(Dictionary<Dimension, string> custom, string abTestGroup)
        {
            if (string.IsNullOrWhiteSpace(abTestGroup))
            {
                return;
            }

            AddDimensionIfNotPresented(custom,Dimension.AB_TEST_GROUP, abTestGroup);
        }

        /// <summary>
        /// This is the web counterpart of AddAbTestGroup and follows the same blank rule.
        /// </summary>
        private static void AddWebAbTestGroup(Dictionary<WebDimension, string> custom, string abTestGroup)
        {
            if (string.IsNullOrWhiteSpace(abTestGroup))
            {
                return;
            }

            AddDimensionIfNotPresented(custom,WebDimension.AB_TEST_GROUP, abTestGroup);
        }

        /// <summary>
        /// Returns the provider's IsPremium value as text, or "NA" when Init received no provider
        /// or has not run yet.
        /// </summary>
        private static string GetIsPremium()
        {
            // The null-conditional operator makes the whole chain null when the provider is null,
            // and ?? then substitutes "NA". IsPremium is read again for each event, so a change in
            // status shows up on the next one.
            return isPremiumProvider?.IsPremium.ToString() ?? "NA";
        }
    }
}
