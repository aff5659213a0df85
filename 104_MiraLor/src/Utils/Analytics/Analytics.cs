using System;
using System.Collections.Generic;
using System.Linq;
using QuareFen.Configuration;
using QuareFen.Diagnostics;
using OfficeSuite.BrivoVia;
using OfficeSuite.TagManager;
using OfficeSuite.Translation;
using QuareFen.Logging;
using OfficeSuite.BrivoVia.Data.SavePayment;
using OfficeSuite.DependencyInjection;

namespace MiraLor.Utils.Analytics
{
    /// <summary>
    /// Provides methods for logging Google Analytics events
    /// </summary>
    public class Analytics : IAnalytics
    {
        /// <summary>
        /// This reads the current user each time it is evaluated, so events that use it report the
        /// sign-in state at the moment the event is built rather than a value passed in by the
        /// caller.
        /// </summary>
        private bool IsLoggedIn => BrivoVia.BrivoVia.Instance.CurrentUser.IsLogged;

        public void TrackManageAccount(bool loggedIn)
        {
            // Throughout this class TrackEvent takes the action first, the category second,
            // optional dimensions third and the label fourth. This call shares its action and
            // category with TrackUpgrade(string, bool), and only CLICKED_BY set to "ManageAccount"
            // tells these clicks apart.
            MSAnalytics.TrackEvent(
                    "UpgradeOffer",
                    "BuyPremium",
                    new Dictionary<Dimension, string>
                    {
                        { Dimension.CLICKED_BY, "ManageAccount"},
                        { Dimension.LOGGED_IN, loggedIn.ToString()}
                    },
                    null, null);
        }

        public void TrackLogin(string clickedBy, string loginType)
        {
            // loginType is the label of both events, and clickedBy goes into each stream's own
            // dimension type.
            MSAnalytics.TrackEvent(
                "Login",
                "Login",
                new Dictionary<Dimension, string>
                {
                        { Dimension.CLICKED_BY, clickedBy}
                },
                loginType
            );

            // TrackWebEvent takes its arguments in a different order from TrackEvent: action,
            // category, label, then web dimensions. Its dimensions are keyed by WebDimension, not
            // Dimension, so the two dictionaries cannot be swapped.
            MSAnalytics.TrackWebEvent(
                "Login",
                "Login",
                loginType,
                new Dictionary<WebDimension, string>       
                {
                        { WebDimension.CLICKED_BY, clickedBy}
                }
            );
        }

        /// <summary>
        /// Tracks the opening of the Login dialog
        /// </summary>
        /// <param name="clickedBy">Shows where the login happened. For example:
        /// SignInClickedFromFileMenu
        /// </param>      
        public void TrackLoginDialogDisplayed(string clickedBy)
        {
            MSAnalytics.TrackEvent(
                    "LoginDialogDisplayed",
                    "Login",
                    new Dictionary<Dimension, string>
                    {
                        { Dimension.CLICKED_BY, clickedBy }
                    });

            // The web call passes null for the label because no login type is known yet.
            MSAnalytics.TrackWebEvent(
                    "LoginDialogDisplayed",
                    "Login",
                    null,
                    new Dictionary<WebDimension, string>
                    {
                        { WebDimension.CLICKED_BY, clickedBy }
                    });
        }

        /// <summary>
        /// Tracks the closing of the Login dialog
        /// </summary>
        /// <param name="clickedBy">Shows where the login happened. For example:
        /// SignInClickedFromFileMenu
        /// </param>      
        public void TrackLoginDialogClosed(string clickedBy)
        {
            // Only the classic stream gets the close event; this method has no web counterpart.
            MSAnalytics.TrackEvent(
                "LoginClosed",
                "Login",
                new Dictionary<Dimension, string>
                {
                        { Dimension.CLICKED_BY, clickedBy}
                }
            );
        }

        /// <summary>
        /// Tracks fails while Displaying a notification for new application update
        /// </summary>
        public void TrackUpdateToastNotificationDisplayFailed()
        {
            MSAnalytics.TrackEvent(
                "UpdateToastNotificationDisplayFailed",
                "Update");
        }

        /// <summary>
        /// Tracks fails while Displaying a notification for application's promotion
        /// </summary>
        public void TrackPromoNotificationDisplayFailed()
        {
            MSAnalytics.TrackEvent(
                "PromoNotificationDisplayFailed",
                "Update");
        }

        /// <summary>
        /// Tracks clicks on "Edit File" button in the while in View Mode
        /// </summary>
        public void TrackEditFileClickedInViewMode()
        {
            MSAnalytics.TrackEvent(
                "EditFileButtonClicked",
                "ViewMode");
        }

        /// <summary>
        /// Tracks app startups while in View Mode
        /// </summary>
        public void TrackApplicationStartupInViewMode()
        {
            MSAnalytics.TrackEvent(
                "ApplicationStartupInViewMode",
                "ViewMode");
        }

        /// <summary>
        /// Tracks clicks on "Upgrade to Premium" button
        /// </summary>
        /// <param name="clickedBy">Shows where the upgrade click has happened. For example:
        /// UpgradeButton in FREE area
        /// </param>      
        public void TrackUpgrade(string clickedBy, bool loggedIn)
        {
            // Shares action and category with TrackManageAccount. clickedBy carries the entry
            // point, and the logged-in flag goes out as "True" or "False".
            MSAnalytics.TrackEvent(
                    "UpgradeOffer",
                    "BuyPremium",
                    new Dictionary<Dimension, string>
                    {
                        { Dimension.CLICKED_BY, clickedBy},
                        { Dimension.LOGGED_IN, loggedIn.ToString()}
                    },
                    null, null);
        }

        public void TrackPurchaseSucceeded(string dialogTypeFormat, string feature, bool isTrialAvailable)
        {
            // dialogTypeFormat is a composite format with one placeholder, and it is filled twice:
            // with "Success" for the action and with feature for the label. For example,
            // "GoPremium.{0}" with feature "Scan" gives action "GoPremium.Success" and label
            // "GoPremium.Scan". A null format throws ArgumentNullException, and a {1} or an
            // unpaired brace throws FormatException.
            MSAnalytics.TrackEvent(
                string.Format(dialogTypeFormat, "Success"),
                string.Format("Monetization Dialogs.{0}", isTrialAvailable ? "Start Trial" : "Upgrade"),
                null, string.Format(dialogTypeFormat, feature));
        }

        public void TrackTrialStarted(string category)
        {
            // The caller supplies the category, unlike most methods here, where it is fixed.
            MSAnalytics.TrackEvent("TrialStartedSuccessfully", category);
        }

        //Track Upgrade
        public void TrackUpgradeBanderolDisplayed()
        {
            MSAnalytics.TrackEvent(
                "UpgradeBanderolDisplayed",
                "GoPremiumDialog");
        }

        public void TrackStartTrialButtonClickedTrialBanderol(TimeSpan timeAfterDisplay)
        {
            // Every dialog timing dimension in this class is formatted by ToAnalyticsInterval, so
            // all of them share one format.
            MSAnalytics.TrackEvent(
                "StartTrialButtonClickedTrialBanderol",
                "TrialDialog",
                new Dictionary<Dimension, string>
                {
                        { Dimension.TIME_AFTER_DISPLAY, timeAfterDisplay.ToAnalyticsInterval() }
                });
        }

        public void TrackTrialDialogExplicitClose(TimeSpan timeAfterDisplay)
        {
            MSAnalytics.TrackEvent(
                "TrialDialogClosed",
                "TrialDialog",
                new Dictionary<Dimension, string>
                {
                        { Dimension.TIME_AFTER_DISPLAY, timeAfterDisplay.ToAnalyticsInterval() }
                });
        }

        //GoPremium
        public void TrackGoPremiumDialogExplicitClose(TimeSpan timeAfterDisplay)
        {
            // CLICKED_BY is fixed to "GoPremiumDialog" for this close, beside the display time.
            MSAnalytics.TrackEvent(
                "CloseGoPremiumDialog",
                "GoPremiumDialog",
                new Dictionary<Dimension, string>
                {
                { Dimension.CLICKED_BY, "GoPremiumDialog"},
                { Dimension.TIME_AFTER_DISPLAY, timeAfterDisplay.ToAnalyticsInterval() }
                });
        }

        public void TrackMonetizationDialogView(string dialog, string clickedBy, bool isTrialAvailable)
        {
            // The dialog format supplies both the action, filled with "View", and the label,
            // filled with clickedBy. The category is "Monetization Dialogs.Start Trial" when a
            // trial is available and "Monetization Dialogs.Upgrade" otherwise.
            MSAnalytics.TrackEvent(
                string.Format(dialog, "View"),
                string.Format("Monetization Dialogs.{0}", isTrialAvailable ? "Start Trial" : "Upgrade"),
                null,
                string.Format(dialog, clickedBy));
        }

        public void TrackWebMonetizationDialogView(string dialog, string clickedBy, bool isTrialAvailable)
        {
            // The web label is not run through the dialog format. It is the module string, a dot
            // and clickedBy, so the two streams label the same view in different shapes.
            MSAnalytics.TrackWebEvent(
                string.Format(dialog, "View"),
                string.Format("Monetization Dialogs.{0}", isTrialAvailable ? "Start Trial" : "Upgrade"),
                MSAnalytics.ModuleString + "." + clickedBy);
        }

        public void TrackAllMonetizationDialogView(string dialog, string clickedBy, bool isTrialAvailable)
        {
            // The classic event is sent first and the web event second. If the first call throws,
            // the second is never reached.
            TrackMonetizationDialogView(dialog, clickedBy, isTrialAvailable);
            TrackWebMonetizationDialogView(dialog, clickedBy, isTrialAvailable);
        }

        public void TrackSignInFromGoPremiumDialog(TimeSpan timeAfterDisplay)
        {
            MSAnalytics.TrackEvent(
                "SignInFromGoPremiumDialog",
                "GoPremiumDialog",
                new Dictionary<Dimension, string>
                {
                { Dimension.TIME_AFTER_DISPLAY, timeAfterDisplay.ToAnalyticsInterval() }
                });
        }


        public void TrackStartTrialButtonClickedFromTrialDialog(TimeSpan timeAfterDisplay)
        {
            MSAnalytics.TrackEvent(
                "StartTrialButtonClicked",
                "TrialDialog",
                new Dictionary<Dimension, string>
                {
                            { Dimension.TIME_AFTER_DISPLAY, timeAfterDisplay.ToAnalyticsInterval() }
                });
        }

        //Start Trial
        public void TrackSignInFromTrialDialog(TimeSpan timeAfterDisplay)
        {
            MSAnalytics.TrackEvent(
                "SignInFromTrialDialog",
                "TrialDialog",
                new Dictionary<Dimension, string>
                {
                { Dimension.TIME_AFTER_DISPLAY, timeAfterDisplay.ToAnalyticsInterval() }
                });
        }

        public void TrackIHaveKeyFromTrialDialog(TimeSpan timeAfterDisplay)
        {
            MSAnalytics.TrackEvent(
                "IHaveKeyTrialDialog",
                "TrialDialog",
                new Dictionary<Dimension, string>
                {
                { Dimension.TIME_AFTER_DISPLAY, timeAfterDisplay.ToAnalyticsInterval() }
                });
        }

        public void TrackIHaveKeyGoPremium(TimeSpan timeAfterDisplay)
        {
            MSAnalytics.TrackEvent(
                "IHaveKeyGoPremium",
                "GoPremiumDialog",
                new Dictionary<Dimension, string>
                {
                { Dimension.TIME_AFTER_DISPLAY, timeAfterDisplay.ToAnalyticsInterval() }
                });
        }

        public void TrackUpgradeButtonClickedFromTrialDialog(TimeSpan timeAfterDisplay)
        {
            MSAnalytics.TrackEvent(
                "UpgradeButtonClicked",
                "TrialDialog",
                new Dictionary<Dimension, string>
                {
                            { Dimension.TIME_AFTER_DISPLAY, timeAfterDisplay.ToAnalyticsInterval() }
                });
        }
        public void TrackSignInFromSubscriptionExpiredDialog()
        {
            // Same action and category as TrackSignInFromGoPremiumDialog. This one is told apart
            // by CLICKED_BY set to "GoPremiumExpired" and carries no display time.
            MSAnalytics.TrackEvent(
                "SignInFromGoPremiumDialog",
                "GoPremiumDialog",
                new Dictionary<Dimension, string>
                {
        { Dimension.CLICKED_BY, "GoPremiumExpired"}
                });
        }

        public void TrackIHaveKeyFromSubscriptionExpiredDialog()
        {
            // The action "IHaveKey" differs from the "IHaveKeyGoPremium" sent by
            // TrackIHaveKeyGoPremium, although both use the GoPremiumDialog category.
            MSAnalytics.TrackEvent(
                "IHaveKey",
                "GoPremiumDialog",
                new Dictionary<Dimension, string>
                {
                           {Dimension.CLICKED_BY, "GoPremiumExpired"}
                });
        }

        public void TrackTrialBanderolDisplayed()
        {
            MSAnalytics.TrackEvent(
                "StartTrialBanderolDisplayed",
                "TrialDialog");
        }

        public void TrackUpgradeButtonClickedUpgradeBanderol(TimeSpan timeAfterDsisplayed)
        {
            MSAnalytics.TrackEvent(
                "UpgradeBanderolButtonClicked",
                "GoPremiumDialog",
                new Dictionary<Dimension, string>
                {
                { Dimension.TIME_AFTER_DISPLAY, timeAfterDsisplayed.ToAnalyticsInterval() }
                });
        }

        public void TrackMonetizationDialogButtonClick(string dialog, string clickedBy, TimeSpan timeAfterDisplayed, bool isTrialAvailable)
        {
            // The dialog format is filled with "Button Click" for the action and with clickedBy
            // for the label.
            MSAnalytics.TrackEvent(
                string.Format(dialog, "Button Click"),
                string.Format("Monetization Dialogs.{0}", isTrialAvailable ? "Start Trial" : "Upgrade"),
                new Dictionary<Dimension, string>
                {
                { Dimension.TIME_AFTER_DISPLAY, timeAfterDisplayed.ToAnalyticsInterval() }
                },
                string.Format(dialog, clickedBy));
        }

        public void TrackWebMonetizationDialogButtonClick(string dialog, string clickedBy, TimeSpan timeAfterDisplayed, bool isTrialAvailable)
        {
            // The label is the module string, a dot and clickedBy. This event carries no
            // dimensions.
            MSAnalytics.TrackWebEvent(
                string.Format(dialog, "Button Click"),
                string.Format("Monetization Dialogs.{0}", isTrialAvailable ? "Start Trial" : "Upgrade"),
                MSAnalytics.ModuleString + "." + clickedBy,
                null);
        }

        public void TrackAllMonetizationDialogButtonClick(string dialog, string clickedBy, TimeSpan timeAfterDisplayed, bool isTrialAvailable)
        {
            // Classic first, then web. Only the classic event carries the display time.
            TrackMonetizationDialogButtonClick(dialog, clickedBy, timeAfterDisplayed, isTrialAvailable);
            TrackWebMonetizationDialogButtonClick(dialog, clickedBy, timeAfterDisplayed, isTrialAvailable);
        }

        public void TrackWebAppUsage(string fileType)
        {
            // The file type is appended directly to the module string, with no dot between them.
            MSAnalytics.TrackWebEvent(
                "Start Session",
                "App.Usage",
                MSAnalytics.ModuleString + fileType,
                null
            );
        }

        public void TrackAccountLinking(string savePaymentStatus, string inappId)
        {
            // The comparison is ordinal and case-sensitive. Any status that differs from
            // SavePaymentStatusConstants.OK goes down the failure path.
            if (savePaymentStatus == SavePaymentStatusConstants.OK)
            {
                // The in-app id is the label in both branches, so successes and failures can be
                // compared per product.
                MSAnalytics.TrackEvent(
                    "MSAccountLinkedSuccessfuly",
                    "BuyPremium",
                    null,
                    inappId);
            }
            else
            {
                // The failing status string itself becomes the ERROR_CODE dimension.
                MSAnalytics.TrackEvent(
                    "MSAccountLinkingFailed",
                    "BuyPremium",
                    new Dictionary<Dimension, string>{ { Dimension.ERROR_CODE, savePaymentStatus} },
                    inappId);
            }
        }

        /// <summary>
        /// Tracks the operating system version. Called per every app startup.
        /// </summary>
        /// <param name="currentBuild">Current build.</param>
        /// <param name="productName">Name of the product.</param>
        public void TrackOperatingSystemVersion(string currentBuild, string productName)
        {
            // The product name is sent as the action, and the category marks this as the operating
            // system event.
            MSAnalytics.TrackEvent(
                productName,
                "OperatingSystemVersion",
                new Dictionary<Dimension, string>
                {
                        { Dimension.CURRENT_BUILD, currentBuild}
                });
        }


        /// <summary>
        /// Tracks the operating system version for AutoUpdate. Called only when a new version is Installed
        /// </summary>
        /// <param name="currentBuild">Current build.</param>
        /// <param name="productName">Name of the product.</param>
        public void TrackOperatingSystemVersionInAutoUpdate(string currentBuild, string productName)
        {
            // Same shape as the startup event but under its own category, so installs after an
            // auto-update are counted apart from ordinary startups.
            MSAnalytics.TrackEvent(
                productName,
                "OsVersionAutoUpdate",
                new Dictionary<Dimension, string>
                {
                        { Dimension.CURRENT_BUILD, currentBuild}
                });
        }

        /// <summary>
        /// Tracks the loading of pivot tables
        /// </summary>
        public void TrackFileWithPivotTablesLoaded(uint numberOfPivotTables, uint numberOfTablesWithCustomStyle, uint numberOfTablesWithAutoStyle, uint numberOfTablesWithConditionalFormat)
        {
            // The counts go out as decimal strings. The collection initializer calls
            // Dictionary.Add, so listing the same Dimension twice throws ArgumentException at run
            // time.
            MSAnalytics.TrackEvent(
                "FileWithPivotTablesLoaded",
                "SheetsPivotTables",
                new Dictionary<Dimension, string>
                {
                    { Dimension.NUMBER_OF_PIVOT_TABLES, numberOfPivotTables.ToString()},
                    { Dimension.PIVOT_TABLES_WITH_CUSTOM_STYLE, numberOfTablesWithCustomStyle.ToString()},
                    { Dimension.PIVOT_TABLES_WITH_AUTO_STYLE, numberOfTablesWithAutoStyle.ToString()},
                    { Dimension.PIVOT_TABLES_WITH_CONDITIONAL_FORMAT, numberOfTablesWithConditionalFormat.ToString()}
                }
            );
        }

        /// <summary>
        /// Tracks the insertion of a new pivot table
        /// </summary>
        public void TrackInsertPivotTable()
        {
            MSAnalytics.TrackEvent(
                "InsertNewPivotTable",
                "SheetsPivotTables"
            );
        }

        /// <summary>
        /// Tracks the editing of a pivot table
        /// </summary>
        public void TrackEditPivotTable()
        {
            MSAnalytics.TrackEvent(
                "EditPivotTable ",
                "SheetsPivotTables"
            );
        }

        /// <summary>
        /// Track when a pivot table fails to be loaded
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        public void TrackPivotTableFailedToLoad(string errorCode)
        {
            MSAnalytics.TrackEvent(
                "PivotTableFailedToLoad",
                "SheetsPivotTables",
                new Dictionary<Dimension, string>
                {
                    {Dimension.ERROR_CODE, errorCode}
                }
            );
        }

        /// <summary>
        /// Tracks the closing of the dialog for rating the product.
        /// </summary>
        public void TrackRateProductDialogExplicitClose()
        {
            MSAnalytics.TrackEvent(
                "CloseRateProductDialog",
                "RateProduct"
            );
        }

        /// <summary>
        /// Tracks the opening of the dialog for rating the product.
        /// </summary>
        public void TrackRateProductDialogDisplayed()
        {
            MSAnalytics.TrackEvent(
                "RateDialogDisplayed",
                "RateProduct"
            );
        }

        /// <summary>
        /// Track when the user decides to go to a feedback panel for the product. 
        /// </summary>
        public void TrackSendFeedback()
        {
            MSAnalytics.TrackEvent(
                "SendFeedback",
                "RateProduct"
            );
        }

        /// <summary>
        /// Tracks when the user decides to go rate the product by loading the store.
        /// </summary>
        public void TrackRateProduct()
        {
            MSAnalytics.TrackEvent(
                "RateProduct",
                "RateProduct"
            );
        }

        /// <summary>
        /// Tracks when the user decides to close the panel for rating the product.
        /// </summary>
        public void TrackRateProductLater()
        {
            MSAnalytics.TrackEvent(
                "RateProductLater",
                "RateProduct"
            );
        }

        public void TrackUpgrade()
        {
            // This action, "Upgrade", differs from the "UpgradeOffer" sent by TrackUpgrade(string,
            // bool).
            MSAnalytics.TrackEvent("Upgrade",
                "BuyPremium");
        }

        /// <summary>
        /// Measures the time since process start and sends it through MSGA4Analytics rather than
        /// MSAnalytics, with the caller's enum value as the event. The figure is rounded to whole
        /// seconds for both the label and the numeric value. The precise figure is written out only
        /// when time-measurement logging is turned on.
        /// </summary>
        public void TrackTimeSinceProcessStart(Enum action)
        {
            TimeSpan preciseTime = ProcessStartupInfo.TimeSinceProcessStart;

            // AwayFromZero rounds a midpoint up, so 2.5 s gives 3 where the default banker's
            // rounding would give 2; 2.4 s gives 2. The label and the value must agree, so both
            // are taken from this one integer.
            int seconds = (int)Math.Round(preciseTime.TotalSeconds, MidpointRounding.AwayFromZero);
            // For 2.5 s the text reads "~ 3 second(s)".
            string secondsText = $"~ {seconds} second(s)";

            // The label carries the text form and value carries the same seconds as a number.
            // Reports can then group by the text or sum and average the number.
            MSGA4Analytics.TrackEvent(action, new Dictionary<Enum, object>
            {
                { GA4Analytics.Enums.EventParameter.label, secondsText },
                { GA4Analytics.Enums.EventParameter.value, seconds }
            });

            // This switch only affects logging. The analytics event above is sent whether or not
            // it is on.
            if (AppConfiguration.LogTimeMeasurement)
            {
                // Example: an enum member named FileMenuOpened and 2512.4 ms give "FileMenuOpened
                // - ~ 3 second(s) (2512.4 milliseconds)". The enum renders as its member name, and
                // the milliseconds use the current culture's decimal separator.
                string measurementResult = $"{action} - {secondsText} ({preciseTime.TotalMilliseconds} milliseconds)";
                Log.WriteRelease("Time measurement", measurementResult);
                // Debugger.Log has no effect unless a debugger is attached, so outside a debugging
                // session only the release log entry above remains.
                System.Diagnostics.Debugger.Log(1, "Measure FileMenu", "============= " + measurementResult + "." + Environment.NewLine);
            }
        }

        /// <summary>
        /// Tracks the display of the Personal Promo Dialog that shows marketing email related out personal promotion
        /// </summary>
        /// <param name="daysSinceFirstStartUp">number of days since the app was installed/used for the first time</param>
        public void TrackPersonalPromoDialogDisplayed(string daysSinceFirstStartUp)
        {
            MSAnalytics.TrackEvent(
                "PersonalPromoDisplayed",
                "Promotions",
                new Dictionary<Dimension, string>
                {
                {Dimension.NUM_DAYS, daysSinceFirstStartUp}
                });
        }

        /// <summary>
        /// Tracks clicking of the Upgrade Premium button of the Personal Promo Dialog that shows marketing email related out personal promotion
        /// </summary>
        /// <param name="daysSinceFirstStartUp">number of days since the app was installed/used for the first time</param>
        public void TrackPersonalPromoDialogUpgradeClicked(string daysSinceFirstStartUp)
        {
            MSAnalytics.TrackEvent(
                "PersonalPromoUpgradeClicked ",
                "Promotions",
                new Dictionary<Dimension, string>
                {
                {Dimension.NUM_DAYS, daysSinceFirstStartUp}
                });
        }

        /// <summary>
        /// Tracks that displaying of the update banderol
        /// </summary>
        public void TrackUpdateBanderolDisplayed()
        {
            MSAnalytics.TrackEvent(
                "UpdateBanderolDisplayed",
                "Update");
        }

        /// <summary>
        /// Tracks that update button in the update available banderol is clicked.
        /// </summary>
        public void TrackUpdateBanderolButtonClicked()
        {
            MSAnalytics.TrackEvent(
                "UpdateBanderolButtonClicked",
                "Update");
        }

        /// <summary>
        /// Tracks that update banderol was manually closed
        /// </summary>
        public void TrackUpdateBanderolClosed()
        {
            MSAnalytics.TrackEvent(
                "UpdateBanderolClosed",
                "Update");
        }

        /// <summary>
        /// Tracks Start Session made from the OfficeSuite app.
        /// </summary>
        /// <param name="daysSinceFirstStartUp">Number representing the days from the first program start</param>
        /// <param name="loggedIn"><c>True</c> if the user is logged in to the free or premium account of the program
        /// <c>False</c> if the user is logged out </param>
        public void TrackStartSession(string daysSinceFirstStartUp, bool loggedIn, bool isFirstSession)
        {
            // bool.ToString always gives "True" or "False", capitalised and independent of
            // culture, so report filters must use that spelling.
            MSAnalytics.TrackEvent(
                "StartSession",
                "SystemEvents",
                new Dictionary<Dimension, string>
                {
                    {Dimension.LOGGED_IN, loggedIn.ToString()},
                    {Dimension.NUM_DAYS, daysSinceFirstStartUp},
                    {Dimension.TO_VERSION, isFirstSession.ToString()}
                }
            );
        }

        public void TrackWebStartSession(bool isFirstSession)
        {
            // The label is the module string, a dot and "True" or "False"; for a first session it
            // ends in ".True".
            MSAnalytics.TrackWebEvent(
                "StartSession",
                "SystemEvents",
                $"{MSAnalytics.ModuleString}.{isFirstSession}"
            );
        }

        public void TrackStartSession()
        {
            // This has the same action and category as the overload above but no dimensions. In
            // reports the two are told apart only by the missing dimensions.
            MSAnalytics.TrackEvent(
                "StartSession",
                "SystemEvents"
            );
        }

        /// <summary>
        /// Tracks EndSession made from the OfficeSuite app.
        /// </summary>
        /// <param name="loggedIn"><c>True</c> if the user is logged in to the free or premium account of the program
        /// <c>False</c> if the user is logged out</param>
        public void TrackEndSession(bool loggedIn)
        {
            MSAnalytics.TrackEvent(
                "EndSession",
                "SystemEvents",
                new Dictionary<Dimension, string>
                {
                    {Dimension.LOGGED_IN, loggedIn.ToString()}
                }
            );
        }

        /// <summary>
        /// Track when user choose to removing TelreZo from Start on system startup.
        /// </summary>
        /// <param name="loggedIn"><c>True</c> if the user is logged in to the free or premium account of the program
        /// <c>False</c> if the user is logged out</param>
        public void TrackDriveStopStartingOnSystemStartup(bool loggedIn)
        {
            // "TelreZo Windows" events use the label to group screens: Preferences, Top bar,
            // Recent files, Syncing, Account setup, Upgrade and Version History.
            MSAnalytics.TrackEvent(
                "Start on system startup removed",
                "TelreZo Windows",
                new Dictionary<Dimension, string> { { Dimension.LOGGED_IN, loggedIn.ToString() } },
                "Preferences");
        }

        /// <summary>
        /// Track when the user taps Log out button on Preference page in TelreZo
        /// </summary>
        public void TrackDriveLogOut()
        {
            MSAnalytics.TrackEvent(
                "Logout clicked",
                "TelreZo Windows",
                null,
                "Preferences");
        }

        /// <summary>
        /// Track when the user taps Manage Account button on Preference page in TelreZo 
        /// </summary>
        public void TrackDriveManageAccount()
        {
            MSAnalytics.TrackEvent(
                "Manage Account clicked",
                "TelreZo Windows",
                null,
                "Preferences");
        }

        /// <summary>
        /// Track when the user tap on creating a new Document inside web drive
        /// </summary>
        public void TrackDriveOpenNewDocument()
        {
            MSAnalytics.TrackEvent(
                "New Document clicked",
                "TelreZo Windows",
                null,
                "Top bar");
        }

        /// <summary>
        /// Track when the user tap on creating a new Spreadsheet inside web drive
        /// </summary>
        public void TrackDriveOpenNewSpreadsheet()
        {
            MSAnalytics.TrackEvent(
                "New Spreadsheet clicked",
                "TelreZo Windows",
                null,
                "Top bar");
        }

        /// <summary>
        /// Track when the user tap on creating a new Presentation inside web drive
        /// </summary>
        public void TrackDriveOpenNewPresentation()
        {
            MSAnalytics.TrackEvent(
                "New Presentation clicked",
                "TelreZo Windows",
                null,
                "Top bar");
        }

        /// <summary>
        /// Track when the user open Web Drive from TelreZo icon’s context menu
        /// </summary>
        public void TrackDriveOpenWeb()
        {
            MSAnalytics.TrackEvent(
                "Open Web drive clicked",
                "TelreZo Windows",
                null,
                "Top bar");
        }

        /// <summary>
        /// Track when the user open File explorer directory from TelreZo icon’s context menu.
        /// </summary>
        public void TrackDriveOpenFileExplorer()
        {
            MSAnalytics.TrackEvent(
                "Open File explorer clicked",
                "TelreZo Windows",
                null,
                "Top bar");
        }

        public void TrackDriveErrorRestartingExplorer(string errorCode)
        {
            // This error is grouped under "Account setup", and the error code goes in as given.
            MSAnalytics.TrackEvent(
                "Error on file explorer restart",
                "TelreZo Windows",
                new Dictionary<Dimension, string>
                {
                    {Dimension.ERROR_CODE, errorCode},
                },
                "Account setup"
            );
        }

        /// <summary>
        /// Track when the user opening Preferences from TelreZo icon’s context menu 
        /// </summary>
        public void TrackDriveOpenOptions()
        {
            MSAnalytics.TrackEvent(
                "Options clicked",
                "TelreZo Windows",
                null,
                "Top bar");
        }

        /// <summary>
        /// Track when the user tap exit button from TelreZo icon’s context menu 
        /// </summary>
        /// <param name="loggedIn"><c>True</c> if the user is logged in to the free or premium account of the program
        /// <c>False</c> if the user is logged out</param>
        public void TrackDriveExit(bool loggedIn)
        {
            MSAnalytics.TrackEvent(
                "Exit",
                "TelreZo Windows",
                new Dictionary<Dimension, string> { { Dimension.LOGGED_IN, loggedIn.ToString() } },
                "Top bar");
        }

        /// <summary>
        /// Track when the user tap “Open” a recent file
        /// </summary>
        public void TrackDriveOpenFile()
        {
            MSAnalytics.TrackEvent(
                "Open clicked",
                "TelreZo Windows",
                null,
                "Recent files");
        }

        /// <summary>
        /// Track when the user tap “View in file explorer”
        /// </summary>
        public void TrackDriveViewInFileExplorer()
        {
            MSAnalytics.TrackEvent(
                "View in file explorer clicked",
                "TelreZo Windows",
                null,
                "Recent files");
        }

        /// <summary>
        /// Track when the user tap “View in Web drive”
        /// </summary>
        public void TrackDriveViewInWeb()
        {
            MSAnalytics.TrackEvent(
                "View in Web drive clicked",
                "TelreZo Windows",
                null,
                "Recent files");
        }

        /// <summary>
        /// Track when the user tap “Copy link”
        /// </summary>
        public void TrackDriveCopyLink()
        {
            MSAnalytics.TrackEvent(
                "Copy link clicked",
                "TelreZo Windows",
                null,
                "Recent files");
        }

        /// <summary>
        /// Track when a user manually pause syncing on dialog "The connection seems lost"
        /// </summary>
        public void TrackDriveSyncManuallyPaused(string clickedBy)
        {
            MSAnalytics.TrackEvent(
                "Syncing manually paused",
                "TelreZo Windows",
                new Dictionary<Dimension, string> { { Dimension.CLICKED_BY, clickedBy } },
                "Syncing");
        }

        /// <summary>
        /// Track when the user taps manually start syncing
        /// </summary>
        /// <param name="clickedBy">Track where start is clicked(from Paused notification or from context menu.
        /// Expected values "StartFromNotifcation or StartFromSystemTray"</param>
        public void TrackDriveSyncManuallyStarted(string clickedBy)
        {
            MSAnalytics.TrackEvent(
                "Syncing manually started",
                "TelreZo Windows",
                new Dictionary<Dimension, string> { { Dimension.CLICKED_BY, clickedBy } },
                "Syncing");
        }

        /// <summary>
        /// Track when the sync process is interrupted because of a internet connection or network discovery error
        /// </summary>
        /// <param name="errorMessage"> "The connection seems lost" or "Restart network sharing"</param>
        public void TrackDriveSyncAutomaticallyPaused(string errorMessage)
        {
            // The caller's message text goes into ERROR_CODE as given.
            MSAnalytics.TrackEvent(
                "Syncing automatically paused",
                "TelreZo Windows",
                new Dictionary<Dimension, string> { { Dimension.ERROR_CODE, errorMessage } },
                "Syncing");
        }

        /// <summary>
        /// Track when user taps on "Start setup"/"Setup" button.
        /// </summary>
        /// <param name="loggedIn"><c>True</c> if the user is logged in to the free or premium account of the program
        /// <c>False</c> if the user is logged out</param>
        public void TrackDriveStartSetup(bool loggedIn)
        {
            MSAnalytics.TrackEvent(
                "Start setup",
                "TelreZo Windows",
                new Dictionary<Dimension, string> { { Dimension.LOGGED_IN, loggedIn.ToString() } },
                "Account setup");
        }

        /// <summary>
        /// Track when the user taps on log in with another account
        /// </summary>
        public void TrackDriveSwitchAccount()
        {
            MSAnalytics.TrackEvent(
                "Switch account clicked",
                "TelreZo Windows",
                null,
                "Account setup");
        }

        /// <summary>
        /// Track when the user open folder browser and successfully change directory
        /// </summary>
        public void TrackDriveDirectoryChanged()
        {
            MSAnalytics.TrackEvent(
                "Directory location changed",
                "TelreZo Windows",
                null,
                "Account setup");
        }

        /// <summary>
        /// Track when the user opens folder browser to change the directory location
        /// </summary>
        public void TrackDriveDirectoryChangeClicked()
        {
            MSAnalytics.TrackEvent(
                "Change directory location clicked",
                "TelreZo Windows",
                null,
                "Account setup");
        }

        /// <summary>
        /// Track when the user taps on “Finish setup” button
        /// </summary>
        public void TrackDriveFinishSetup()
        {
            MSAnalytics.TrackEvent(
                "Finish setup",
                "TelreZo Windows",
                null,
                "Account setup");
        }

        /// <summary>
        /// Track when the user taps on “Open folder” button
        /// </summary>
        public void TrackDriveOpenFolderClicked()
        {
            MSAnalytics.TrackEvent(
                "Open Folder clicked",
                "TelreZo Windows",
                null,
                "Account setup");
        }

        /// <summary>
        /// Track when something goes wrong when something fails during account setup, and the user’s sent back at the beginning of the setup funnel.
        /// </summary>
        /// <param name="errorMessage"> "The connection seems lost" or "Restart network sharing"</param>
        public void TrackDriveSetupFailed(string errorMessage)
        {
            // The message text goes into ERROR_CODE, grouped under "Account setup".
            MSAnalytics.TrackEvent(
                "Setup failed",
                "TelreZo Windows",
                new Dictionary<Dimension, string> { { Dimension.ERROR_CODE, errorMessage } },
                "Account setup");
        }

        /// <summary>
        /// Track when the user taps "Upgrade" button.
        /// </summary>
        /// <param name="clickedBy">Track from where the button was loadedUpgradeClickedFromMenu" or "UpgradeClickedFromFooter"</param>
        public void TrackDriveUpgradeClicked(string clickedBy)
        {
            MSAnalytics.TrackEvent(
                "Upgrade clicked",
                "TelreZo Windows",
                new Dictionary<Dimension, string> { { Dimension.CLICKED_BY, clickedBy } },
                "Upgrade");
        }

        /// <summary>
        /// Track when the user taps "Learn more" button on notification - file added in the sync folder via third party
        /// </summary>
        public void TrackDriveMorePubNub()
        {
            // This event has no label; the "Notifications." prefix in the action sets it apart
            // from the labelled groups.
            MSAnalytics.TrackEvent(
                "Notifications.MorePubNub",
                "TelreZo Windows");
        }


        public void TrackAlreadyPremiumDialogDisplayed()
        {
            MSAnalytics.TrackEvent(
                "Already Premium dialog displayed",
                "In-app billing",
                null, "Already Premium");
        }

        public void TrackPurchaseFinishedWithCart(string label)
        {
            MSAnalytics.TrackEvent(
                "PurchasedSuccessfully",
                "In-app billing",
                null, label);
        }

        public void TrackWebPurchaseFinishedWithCart(string label, bool isTrialAvailable)
        {
            // Web cart events use category "In-app Cart.Start Trial" or "In-app Cart.Upgrade", and
            // the label is the module string, a dot and the caller's label.
            MSAnalytics.TrackWebEvent(
                "Success",
                string.Format("In-app Cart.{0}", isTrialAvailable ? "Start Trial" : "Upgrade"),
                MSAnalytics.ModuleString + "." + label);
        }

        public void TrackStartLoadingWebCart(bool isTrialAvailable)
        {
            // "Trial" or "Upgrade" is sent in the label slot while the action stays fixed. This
            // keeps load start, load finish and both close cases in one funnel.
            string action = isTrialAvailable ? "Trial" : "Upgrade";
            MSAnalytics.TrackEvent(
                "Start loading web cart",
                "In-app billing",
                null,
                action);
        }

        public void TrackFinishLoadingWebCart(bool isTrialAvailable)
        {
            string action = isTrialAvailable ? "Trial" : "Upgrade";
            MSAnalytics.TrackEvent(
                "Finish loading web cart",
                "In-app billing",
                null,
                action);
        }

        public void TrackWebFinishLoadingWebCart(string label, bool isTrialAvailable)
        {
            // Same category and label shape as the web purchase event, with "View" as the action.
            MSAnalytics.TrackWebEvent(
                "View",
                string.Format("In-app Cart.{0}", isTrialAvailable ? "Start Trial" : "Upgrade"),
                MSAnalytics.ModuleString + "." + label);
        }

        public void TrackWebCartClosedAfterLoading(bool isTrialAvailable)
        {
            string action = isTrialAvailable ? "Trial" : "Upgrade";
            // The label is "Trial" or "Upgrade", as in the loading events above.
            MSAnalytics.TrackEvent(
                "Close web cart after finish loading",
                "In-app billing",
                null,
                action);
        }

        public void TrackWebCartClosedWhileLoading(bool isTrialAvailable)
        {
            string action = isTrialAvailable ? "Trial" : "Upgrade";
            MSAnalytics.TrackEvent(
                "Close web cart while loading",
                "In-app billing",
                null,
                action);
        }


        /// <summary>
        /// Tracks the opening of the dialog, even if it was a banderol. Not to be confused with "Login from ... button).
        /// </summary>
        /// <param name="clickedBy">Shows where the login happened. For example:
        /// WelcomeBanderol
        /// </param>      
        public void TrackActivateDialogDisplayed(string clickedBy)
        {
            // Each activation step has its own fixed action under "ActivatePremiumAccount", and
            // the entry point travels as the label.
            MSAnalytics.TrackEvent("ActivateDialogDisplayed", "ActivatePremiumAccount", null, clickedBy);
        }

        /// <summary>
        /// Tracks the closing of the dialog, even if it was a banderol. Not to be confused with "Login from ... button).
        /// </summary>
        /// <param name="clickedBy">Shows where the login happened. For example:
        /// WelcomeBanderol
        /// </param>      
        public void TrackActivateDialogClosed(string clickedBy)
        {
            MSAnalytics.TrackEvent("ActivateDialogClosed", "ActivatePremiumAccount", null, clickedBy);
        }

        /// <summary>
        /// Tracks the clicking of the "Activate with code" button, both from banderol and from welcome dialog, both from FREE and from WELCOME trade build.
        /// </summary>
        /// <param name="clickedBy">For example:
        /// WelcomeBanderol
        /// </param> 
        public void TrackActivateWithKeyClicked(string clickedBy)
        {
            MSAnalytics.TrackEvent("ActivateWithKeyClicked", "ActivatePremiumAccount", null, clickedBy);
        }

        /// <summary>
        /// Tracks a failed activation with a key.
        /// </summary>
        /// <param name="clickedBy">For example:
        /// WelcomeBanderol
        /// </param> 
        public void TrackActivateWithKeyFailed(string clickedBy)
        {
            MSAnalytics.TrackEvent("ActivateWithKeyFailed", "ActivatePremiumAccount", null, clickedBy);
        }

        /// <summary>
        /// Tracks a successful activation with a key.
        /// </summary>
        /// <param name="clickedBy">For example:
        /// WelcomeBanderol
        /// </param> 
        public void TrackActivateWithKeySucceeded(string clickedBy)
        {
            MSAnalytics.TrackEvent("ActivateWithKeySucceeded", "ActivatePremiumAccount", null, clickedBy);
        }

        /// <summary>
        /// Tracks the opening of the welcome dialog.
        /// </summary>
        public void TrackWelcomeDialogDisplayed()
        {
            MSAnalytics.TrackEvent("WelcomeDialogDisplayed", "ActivatePremiumAccount", null, "WelcomeDialog");
        }

        /// <summary>
        /// Tracks the closing of the welcome dialog.
        /// </summary>
        public void TrackWelcomeDialogClosed()
        {
            MSAnalytics.TrackEvent("WelcomeDialogClosed", "ActivatePremiumAccount", null, "WelcomeDialog");
        }

        /// <summary>
        /// Tracks the clicking of the "Continue as free" button in the welcome dialog.
        /// </summary>
        public void TrackContinueAsFreeClicked()
        {
            MSAnalytics.TrackEvent("ContinueAsFreeClicked", "ActivatePremiumAccount", null, "WelcomeDialog");
        }

        /// <summary>
        /// Tracks clicked on "Edit PDF" toolbar button in the PDF Reader module
        /// </summary>
        public void TrackPDFReaderEditPDFButtonClicked(bool isLoggedIn)
        {
            MSAnalytics.TrackEvent(
                "Toolbar button clicked",
                "PDF Reader Monetization",
                new Dictionary<Dimension, string> { { Dimension.LOGGED_IN, isLoggedIn.ToString() } },
                "Edit PDF button");
        }

        public void TrackPDFReaderDirectlyOpened(bool isLoggedIn)
        {
            // This shares its label and category with the toolbar click above but uses a different
            // action.
            MSAnalytics.TrackEvent(
                "Direct open of PDF Extra",
                "PDF Reader Monetization",
                new Dictionary<Dimension, string> { { Dimension.LOGGED_IN, isLoggedIn.ToString() } },
                "Edit PDF button");
        }
        /// <summary>
        /// Tracks the opening of the dialog, from any entry point.
        /// </summary>
        public void TrackPDFReaderGeneralPDFExtraDialogDisplayed(bool isLoggedIn)
        {
            // Every general PDF Extra dialog event sets CLICKED_BY to "Toolbar Button", and the
            // label names the dialog.
            MSAnalytics.TrackEvent(
                "Dialog displayed",
                "PDF Reader Monetization",
                new Dictionary<Dimension, string>{
                    { Dimension.CLICKED_BY, "Toolbar Button"},
                    { Dimension.LOGGED_IN, isLoggedIn.ToString() }
                },
                "General PDF Extra dialog");
        }

        /// <summary>
        /// Track when user is clicking on 'Sign in' button in GoPremiumDialog
        /// </summary>
        /// <param name="clickedBy">Shows where the sign in was clicked.</param>
        public void TrackSignInClicked(string clickedBy)
        {
            // clickedBy is the label here, not a CLICKED_BY dimension.
            MSAnalytics.TrackEvent(
                "SignInClicked",
                "ActivatePremiumAccount",
                null,
                clickedBy
            );
        }

        /// <summary>
        /// Track when user is successfully signing in with a premium account.
        /// </summary>
        /// <param name="clickedBy">Shows where the sign in was started.</param>
        public void TrackSignInSucceeded(string clickedBy)
        {
            MSAnalytics.TrackEvent(
                "SignInSucceeded",
                "ActivatePremiumAccount",
                null,
                clickedBy
            );
        }

        /// <summary>
        /// Track when user is clicking on "Continue to Sign in" button in AlternativeActivationDialog
        /// </summary>
        /// <param name="clickedBy">Shows where the button was clicked.</param>
        public void TrackActivationWithKeyAndContinueToSignInClicked(string clickedBy)
        {
            MSAnalytics.TrackEvent(
                "ActivationWithKeyAndContinueToSignInClicked",
                "ActivatePremiumAccount",
                null,
                clickedBy
            );
        }

        /// <summary>
        /// Track when user is successfully signing in after activating the Alternative code.
        /// </summary>
        /// <param name="clickedBy">Shows where the sign in was started.</param>
        public void TrackActivationWithKeyAndSignInSucceeded(string clickedBy)
        {
            MSAnalytics.TrackEvent(
                "ActivatedWithKeyAndSignInSucceeded",
                "ActivatePremiumAccount",
                null,
                clickedBy
            );
        }

        /// <summary>
        /// Tracks clicked on Download button in the PDF Reader module
        /// </summary>
        public void TrackPDFReaderGeneralPDFExtraDialogDownloadClicked(TimeSpan timeAfterDisplay, bool isLoggedIn)
        {
            MSAnalytics.TrackEvent(
                "Download clicked",
                "PDF Reader Monetization",
                new Dictionary<Dimension, string>{
                    { Dimension.CLICKED_BY, "Toolbar Button"},
                    { Dimension.LOGGED_IN, isLoggedIn.ToString() },
                    { Dimension.TIME_AFTER_DISPLAY, timeAfterDisplay.ToAnalyticsInterval() }
                },
                "General PDF Extra dialog");
        }

        /// <summary>
        /// Tracks clicked on X button or Close in the PDF Reader module
        /// </summary>
        public void TrackPDFReaderGeneralPDFExtraDialogClosed(TimeSpan timeAfterDisplay, bool isLoggedIn)
        {
            MSAnalytics.TrackEvent(
                "Dialog closed",
                "PDF Reader Monetization",
                new Dictionary<Dimension, string>{
                    { Dimension.CLICKED_BY, "Toolbar Button"},
                    { Dimension.LOGGED_IN, isLoggedIn.ToString() },
                    { Dimension.TIME_AFTER_DISPLAY, timeAfterDisplay.ToAnalyticsInterval() }
                },
                "General PDF Extra dialog");
        }

        /// <summary>
        /// Tracks clicked on "Open" button in the PDF Reader module
        /// </summary>
        public void TrackPDFReaderGeneralPDFExtraDialogOpenClicked(TimeSpan timeAfterDisplay, bool isLoggedIn)
        {
            MSAnalytics.TrackEvent(
                "Open clicked",
                "PDF Reader Monetization",
                new Dictionary<Dimension, string>{
                    { Dimension.CLICKED_BY, "Toolbar Button"},
                    { Dimension.LOGGED_IN, isLoggedIn.ToString() },
                    { Dimension.TIME_AFTER_DISPLAY, timeAfterDisplay.ToAnalyticsInterval() }
                },
                "General PDF Extra dialog");
        }
        public void TrackPDFReaderPremiumUsersDialogDisplayed(string clickedBy, bool isLoggedIn)
        {
            // In the premium-users dialog events, CLICKED_BY comes from the caller.
            MSAnalytics.TrackEvent(
                "Dialog displayed",
                "PDF Reader Monetization",
                new Dictionary<Dimension, string>{
                    { Dimension.CLICKED_BY, clickedBy},
                    { Dimension.LOGGED_IN, isLoggedIn.ToString() }
                },
                "Current Premium OS users dialog ");
        }

        public void TrackPDFReaderPremiumUsersDownloadClicked(string clickedBy, TimeSpan timeAfterDisplay, bool isLoggedIn)
        {
            MSAnalytics.TrackEvent(
                "Download clicked",
                "PDF Reader Monetization",
                new Dictionary<Dimension, string>{
                    { Dimension.CLICKED_BY, clickedBy},
                    { Dimension.LOGGED_IN, isLoggedIn.ToString() },
                    { Dimension.TIME_AFTER_DISPLAY, timeAfterDisplay.ToAnalyticsInterval() }
                },
                "Current Premium OS users dialog ");
        }

        public void TrackPDFReaderPremiumUsersContactSupportClicked(string clickedBy, TimeSpan timeAfterDisplay, bool isLoggedIn)
        {
            MSAnalytics.TrackEvent(
                "Contact Support clicked",
                "PDF Reader Monetization",
                new Dictionary<Dimension, string>{
                    { Dimension.CLICKED_BY, clickedBy},
                    { Dimension.LOGGED_IN, isLoggedIn.ToString() },
                    { Dimension.TIME_AFTER_DISPLAY, timeAfterDisplay.ToAnalyticsInterval() }
                },
                "Current Premium OS users dialog ");
        }

        public void TrackPDFReaderPremiumUsersDialogClosed(string clickedBy, TimeSpan timeAfterDisplay, bool isLoggedIn)
        {
            MSAnalytics.TrackEvent(
                "Dialog closed",
                "PDF Reader Monetization",
                new Dictionary<Dimension, string>{
                    { Dimension.CLICKED_BY, clickedBy},
                    { Dimension.LOGGED_IN, isLoggedIn.ToString() },
                    { Dimension.TIME_AFTER_DISPLAY, timeAfterDisplay.ToAnalyticsInterval() }
                },
                "Current Premium OS users dialog ");
        }

        public void TrackPDFReaderBannerClosed(bool isLoggedIn)
        {
            MSAnalytics.TrackEvent(
                "Banner closed",
                "PDF Reader Monetization",
                new Dictionary<Dimension, string>{
                    { Dimension.LOGGED_IN, isLoggedIn.ToString() }
                },
                "PDF Extra banner");
        }

        public void TrackPDFReaderBannerDislpayed(bool isLoggedIn)
        {
            MSAnalytics.TrackEvent(
                "Banner displayed",
                "PDF Reader Monetization",
                new Dictionary<Dimension, string>{
                    { Dimension.LOGGED_IN, isLoggedIn.ToString() }
                },
                "PDF Extra banner");
        }

        public void TrackPDFReaderBannerDwnloadClicked(bool isLoggedIn)
        {
            MSAnalytics.TrackEvent(
                "Download clicked",
                "PDF Reader Monetization",
                new Dictionary<Dimension, string>{
                    { Dimension.LOGGED_IN, isLoggedIn.ToString() }
                },
                "PDF Extra banner");
        }

        public void TrackPDFReaderPremiumUsersDialogOpenClicked(TimeSpan timeAfterDisplay, bool isLoggedIn, string clickedBy)
        {
            MSAnalytics.TrackEvent(
                "Open clicked",
                "PDF Reader Monetization",
                new Dictionary<Dimension, string>{
                    { Dimension.CLICKED_BY, clickedBy },
                    { Dimension.LOGGED_IN, isLoggedIn.ToString() },
                    { Dimension.TIME_AFTER_DISPLAY, timeAfterDisplay.ToAnalyticsInterval() }
                },
                "Current Premium OS users dialog ");
        }

        public void TrackDriveDownloadPreviousVersionClicked()
        {
            MSAnalytics.TrackEvent(
                "Download previous version",
                "TelreZo Windows",
                null,
                "Version History");
        }

        public void TrackDriveOpenVersionHistoryClicked()
        {
            MSAnalytics.TrackEvent(
                "Open Version History",
                "TelreZo Windows",
                null,
                "Version History");
        }
        public void TrackDriveOpenLastVersionClicked()
        {
            MSAnalytics.TrackEvent(
                "Open latest version",
                "TelreZo Windows",
                null,
                "Version History");
        }

        public void TrackDriveRestorePreviousVersionClicked()
        {
            MSAnalytics.TrackEvent(
                "Restore previous version",
                "TelreZo Windows",
                null,
                "Version History");
        }

        public void ТrackDiscrepancyOfAccounts(bool startedByAppLauncher)
        {
            var source = startedByAppLauncher ? "Web" : "OfficeSuite";
            MSAnalytics.TrackEvent(
                "AutoLoginAttemptFrom",
                "Login",
                null,
                source);
        }

        /// <summary>
        /// Tracks the creation of a label file from envelope or label dialogs
        /// </summary>
        public void TrackDocumentsLabelsCreated()
        {
            // The logged-in state comes from IsLoggedIn at send time, unlike most methods here,
            // which take it as a parameter.
            MSAnalytics.TrackEvent(
                "Created labels file",
                "Documents Mailings",
                new Dictionary<Dimension, string> { { Dimension.LOGGED_IN, IsLoggedIn.ToString() } }
            );
        }
        /// <summary>
        /// Tracks the click on Insert button from Insert Envelope dialog
        /// </summary>
        public void TrackDocumentsEnvelopeInserted()
        {
            MSAnalytics.TrackEvent(
                "Inserted envelope",
                "Documents Mailings",
                new Dictionary<Dimension, string> { { Dimension.LOGGED_IN, IsLoggedIn.ToString() } }
            );
        }
        /// <summary>
        /// Tracks the envelope printing command
        /// </summary>
        public void TrackDocumentsEnvelopePrinted()
        {
            MSAnalytics.TrackEvent(
                "Printed envelope",
                "Documents Mailings",
                new Dictionary<Dimension, string> { { Dimension.LOGGED_IN, IsLoggedIn.ToString() } }
            );
        }

        /// <summary>
        /// Tracks the number of session resumes
        /// </summary>
        public void TrackKeepAliveSession(string numDays)
        {
            // NUM_DAYS is passed through unchanged, so the caller decides its format.
            MSAnalytics.TrackEvent(
                "KeepAliveSession",
                "SystemEvents",
                new Dictionary<Dimension, string>{ { Dimension.NUM_DAYS, numDays } }
            );
        }

        public void TrackAllMultiplePlansDialogView(string clickedBy, bool isTrialAvailable)
        {
            // Classic first, then web; if the classic call throws, the web event is not sent.
            TrackMultiplePlansDialogView(clickedBy, isTrialAvailable);
            TrackWebMultiplePlansDialogView(clickedBy, isTrialAvailable);
        }

        public void TrackAllMultiplePlansDialogClosed(string clickedBy, bool isTrialAvailable)
        {
            TrackMultiplePlansDialogClosed(clickedBy, isTrialAvailable);
            TrackWebMultiplePlansDialogClosed(clickedBy, isTrialAvailable);
        }

        public void TrackAllMultiplePlansDialogButtonClicked(string clickedBy, bool isTrialAvailable, string planName)
        {
            TrackMultiplePlansDialogButtonClicked(clickedBy, isTrialAvailable, planName);
            TrackWebMultiplePlansDialogButtonClicked(clickedBy, isTrialAvailable, planName);
        }

        /// <summary>
        /// Track click on subscribe button in dialog.
        /// </summary>

        public void TrackPDFExtraAllMultiplePlansDialogButtonClicked(string clickedBy, bool isTrialAvailable, string planName)
        {
            // planName goes into the action here, while TrackMultiplePlansDialogButtonClicked puts
            // it at the end of the label, so reports for the two must be built differently. Plan
            // "Yearly" gives action "SubscribeButton.Clicked.Yearly". A null planName concatenates
            // as empty and leaves a trailing dot.
            MSAnalytics.TrackEvent(
                "SubscribeButton.Clicked." + planName,
                string.Format("MultiplePlansDialog.{0}", isTrialAvailable ? "Start Trial" : "Upgrade"),
                null,
                MSAnalytics.ModuleString + "." + clickedBy);

            MSAnalytics.TrackWebEvent(
                  "SubscribeButton.Clicked." + planName,
                    string.Format("MultiplePlansDialog.{0}", isTrialAvailable ? "Start Trial" : "Upgrade"),
                    MSAnalytics.ModuleString + "." + clickedBy);
        }

        /// <summary>
        /// Track click on subscribe button in work table
        /// </summary>
        public void TrackPdfExtraOneStepPlansTableSubscribeClicked(string clickedBy, bool isTrialAvailable, string planName)
        {
            // Formatting with a constant argument only joins text, so the action becomes
            // "OneStepPlansTable.SubscribeButton." followed by planName. The category is shared
            // with the multiple-plans dialog, so the action prefix is what sets this table apart.
            MSAnalytics.TrackEvent(
                string.Format("OneStepPlansTable.{0}", "SubscribeButton") + "." + planName,
                string.Format("MultiplePlansDialog.{0}", isTrialAvailable ? "Start Trial" : "Upgrade"),
                null,
                MSAnalytics.ModuleString + "." + clickedBy);
            MSAnalytics.TrackWebEvent(
                string.Format("OneStepPlansTable.{0}", "SubscribeButton") + "." + planName,
                string.Format("MultiplePlansDialog.{0}", isTrialAvailable ? "Start Trial" : "Upgrade"),
                MSAnalytics.ModuleString + "." + clickedBy);
        }

        /// <summary>
        /// Track view work table.
        /// </summary>
        public void TrackPdfExtraOneStepPlansTableView(string clickedBy, bool isTrialAvailable)
        {
            MSAnalytics.TrackEvent(
                string.Format("OneStepPlansTable.{0}", "View"),
                string.Format("MultiplePlansDialog.{0}", isTrialAvailable ? "Start Trial" : "Upgrade"),
                null,
                MSAnalytics.ModuleString + "." + clickedBy);
            MSAnalytics.TrackWebEvent(
                string.Format("OneStepPlansTable.{0}", "View"),
                string.Format("MultiplePlansDialog.{0}", isTrialAvailable ? "Start Trial" : "Upgrade"),
                MSAnalytics.ModuleString + "." + clickedBy);
        }

        /// <summary>
        /// Track closed work table.
        /// </summary>
        public void TrackPdfExtraOneStepPlansTableClosed(string clickedBy, bool isTrialAvailable)
        {
            MSAnalytics.TrackEvent(
                string.Format("OneStepPlansTable.{0}", "Closed"),
                string.Format("MultiplePlansDialog.{0}", isTrialAvailable ? "Start Trial" : "Upgrade"),
                null,
                MSAnalytics.ModuleString + "." + clickedBy);
            MSAnalytics.TrackWebEvent(
                string.Format("OneStepPlansTable.{0}", "Closed"),
                string.Format("MultiplePlansDialog.{0}", isTrialAvailable ? "Start Trial" : "Upgrade"),
                MSAnalytics.ModuleString + "." + clickedBy);
        }

        /// <summary>
        /// Track click on Winback Button
        /// </summary>
        public void TrackWinBackButtonClicked(bool isDialog, bool isTrialAvailable)
        {
            // The template has two placeholders, filled with the trial state and then the step. A
            // dialog with a trial available gives
            // "WinbackDialog.FreeTrial.SubscribeButton.Clicked", and a banderol without one gives
            // "WinbackBanderol.NoTrial.SubscribeButton.Clicked".
            string type = isDialog ? "WinbackDialog.{0}.{1}" : "WinbackBanderol.{0}.{1}";
            string trial = isTrialAvailable ? "FreeTrial" : "NoTrial";
            // The classic and web events carry the same action and category, and the label is the
            // module string followed by ".Winback".
            MSAnalytics.TrackEvent(
                string.Format(type, trial, "SubscribeButton.Clicked"),
                "WinbackPromotions",
                null,
                MSAnalytics.ModuleString + ".Winback");

            MSAnalytics.TrackWebEvent(
                  string.Format(type, trial, "SubscribeButton.Clicked"),
                  "WinbackPromotions",
                  MSAnalytics.ModuleString + ".Winback"
                );
        }

        /// <summary>
        /// Track view winback dialog/banderol.
        /// </summary>
        public void TrackWinBackView(bool isDialog, bool isTrialAvailable)
        {
            // Same template as the button click, with "View" as the step, for example
            // "WinbackBanderol.FreeTrial.View".
            string type = isDialog ? "WinbackDialog.{0}.{1}" : "WinbackBanderol.{0}.{1}";
            string trial = isTrialAvailable ? "FreeTrial" : "NoTrial";

            MSAnalytics.TrackEvent(
                string.Format(type, trial, "View"),
                "WinbackPromotions",
                null,
                MSAnalytics.ModuleString + ".Winback");

            MSAnalytics.TrackWebEvent(
                string.Format(type, trial, "View"),
                "WinbackPromotions",
                 MSAnalytics.ModuleString + ".Winback");
        }

        /// <summary>
        /// Track closed Winback dialog/banderol
        /// </summary>
        public void TrackWinBackClosed(bool isDialog, bool isTrialAvailable)
        {
            // Same template with "Closed" as the step.
            string type = isDialog ? "WinbackDialog.{0}.{1}" : "WinbackBanderol.{0}.{1}";
            string trial = isTrialAvailable ? "FreeTrial" : "NoTrial";
            MSAnalytics.TrackEvent(
                string.Format(type, trial, "Closed"),
                "WinbackPromotions",
                null,
                MSAnalytics.ModuleString + ".Winback");

            MSAnalytics.TrackWebEvent(
                    string.Format(type, trial, "Closed"),
                    "WinbackPromotions",
                    MSAnalytics.ModuleString + ".Winback");
        }

        /// <summary>
        /// Track click on subscribe button in dialog.
        /// </summary>
        public void TrackPdfExtraCrossOfferDialogSubscribeClicked(string clickedBy, bool isTrialAvailable, string planName)
        {
            // The action is "CrossOfferDialog.SubscribeButton." followed by planName. The category
            // is the multiple-plans one, so only the prefix separates the cross-offer dialog in
            // reports.
            MSAnalytics.TrackEvent(
          string.Format("CrossOfferDialog.{0}", "SubscribeButton") + "." + planName,
          string.Format("MultiplePlansDialog.{0}", isTrialAvailable ? "Start Trial" : "Upgrade"),
          null,
          MSAnalytics.ModuleString + "." + clickedBy);

            MSAnalytics.TrackWebEvent(
                  string.Format("CrossOfferDialog.{0}", "SubscribeButton") + "." + planName,
                    string.Format("MultiplePlansDialog.{0}", isTrialAvailable ? "Start Trial" : "Upgrade"),
                    MSAnalytics.ModuleString + "." + clickedBy);
        }
        /// <summary>
        /// Track view dialog.
        /// </summary>
        public void TrackPdfExtraCrossOfferDialogView(string clickedBy, bool isTrialAvailable)
        {
            MSAnalytics.TrackEvent(
             string.Format("CrossOfferDialog.{0}", "View"),
             string.Format("MultiplePlansDialog.{0}", isTrialAvailable ? "Start Trial" : "Upgrade"),
             null,
             MSAnalytics.ModuleString + "." + clickedBy);

            MSAnalytics.TrackWebEvent(
              string.Format("CrossOfferDialog.{0}", "View"),
                string.Format("MultiplePlansDialog.{0}", isTrialAvailable ? "Start Trial" : "Upgrade"),
                MSAnalytics.ModuleString + "." + clickedBy);
        }

        /// <summary>
        /// Track closed dialog.
        /// </summary>
        public void TrackPdfExtraCrossOfferDialogClosed(string clickedBy, bool isTrialAvailable)
        {
            MSAnalytics.TrackEvent(
                string.Format("CrossOfferDialog.{0}", "Closed"),
                string.Format("MultiplePlansDialog.{0}", isTrialAvailable ? "Start Trial" : "Upgrade"),
                null,
                MSAnalytics.ModuleString + "." + clickedBy);
            MSAnalytics.TrackWebEvent(
                string.Format("CrossOfferDialog.{0}", "Closed"),
                string.Format("MultiplePlansDialog.{0}", isTrialAvailable ? "Start Trial" : "Upgrade"),
                MSAnalytics.ModuleString + "." + clickedBy);
        }

        /// <summary>
        /// Track if user singIn in Pdf reader module from telrezo/document cloud sign in
        /// </summary>
        public void TrackSingleSignIn(string appId)
        {
            // The app id is the label, so each signed-in module reports separately.
            MSAnalytics.TrackEvent(
                 "SingleSignOn.AutoLogin",
                 "Login",
                 null,
                 appId);
        }

        /// <summary>
        /// Track if user singOut in Pdf reader module from telrezo/document cloud sign in
        /// </summary>
        public void TrackSingleSignOut(string appId)
        {
            MSAnalytics.TrackEvent(
                "SingleSignOn.AutoLogOut",
                "Login",
                null,
                appId);
        }

        /// <summary>
        /// Track the clicking of the "Switch account" link from PdfReader module
        /// </summary>
        public void TrackSingleSignSwitchAccount(string appId)
        {
            MSAnalytics.TrackEvent(
                "SingleSignOn.SwitchAccout",
                "Login",
                null,
                appId);
        }

        public void TrackAllConversionWindowView(string feature, bool isTrialAvailable)
        {
            // Classic first, then web. Their actions, categories and labels are shaped
            // differently, as the two methods below show.
            TrackConversionWindowView(feature, isTrialAvailable);
            TrackWebConversionWindowView(feature, isTrialAvailable);
        }

        /// <summary>
        /// Track the Conversion Window view
        /// </summary>
        public void TrackConversionWindowView(string feature, bool isTrialAvailable)
        {
            // The classic action is "Premium Feature.View", with a space, and the label is
            // "Premium Feature." followed by the feature.
            MSAnalytics.TrackEvent(
                string.Format("Premium Feature.{0}", "View"),
                string.Format("Monetization Dialogs.{0}", isTrialAvailable ? "Start Trial" : "Upgrade"),
                null,
                string.Format("Premium Feature.{0}", feature));
        }
        public void TrackWebConversionWindowView(string feature, bool isTrialAvailable)
        {
            // The web event spells the action "PremiumFeature.View" without the space used by the
            // classic event. It puts the module into the category and builds the label from the
            // feature, the trial state and the step. For example, feature "Scan" with a trial
            // available gives label "Scan.Start Trial.View" under category
            // "<module>.App.Conversion Window".
            string action = isTrialAvailable ? "Start Trial" : "Upgrade";
            string label = feature + "." + action + "." + "View";

            MSAnalytics.TrackWebEvent(
                "PremiumFeature" + "." + "View",
                MSAnalytics.ModuleString + "." + "App.Conversion Window",
                label
                );
        }

        public void TrackAllConversionWindowButtonClick(string feature, bool isTrialAvailable)
        {
            // Same order as the view pair: classic event, then web event.
            TrackConversionWindowButtonClick(feature, isTrialAvailable);
            TrackWebConversionWindowButtonClick(feature, isTrialAvailable);
        }

        /// <summary>
        /// Track the Conversion Window button click
        /// </summary>
        public void TrackConversionWindowButtonClick(string feature, bool isTrialAvailable)
        {
            MSAnalytics.TrackEvent(
                 string.Format("Premium Feature.{0}", "Button Click"),
                 string.Format("Monetization Dialogs.{0}", isTrialAvailable ? "Start Trial" : "Upgrade"),
                 null,
                string.Format("Premium Feature.{0}", feature));
        }

        public void TrackWebConversionWindowButtonClick(string feature, bool isTrialAvailable)
        {
            string action = isTrialAvailable ? "Start Trial" : "Upgrade";
            string label = feature + "." + action + "." + "Button Click";

            MSAnalytics.TrackWebEvent(
               "PremiumFeature" + "." + "Button Click",
                MSAnalytics.ModuleString + "." + "App.Conversion Window",
                label
            );
        }

        public void TrackAllConversionWindowClose(string feature, bool isTrialAvailable)
        {
            // Same order as the view pair: classic event, then web event.
            TrackConversionWindowClose(feature, isTrialAvailable);
            TrackWebConversionWindowClose(feature, isTrialAvailable);
        }

        /// <summary>
        /// Track the Conversion Window close
        /// </summary>
        public void TrackConversionWindowClose(string feature, bool isTrialAvailable)
        {
            MSAnalytics.TrackEvent(
                 string.Format("Premium Feature.{0}", "Closed"),
                 string.Format("Monetization Dialogs.{0}", isTrialAvailable ? "Start Trial" : "Upgrade"),
                 null,
                string.Format("Premium Feature.{0}", feature));
        }

        public void TrackWebConversionWindowClose(string feature, bool isTrialAvailable)
        {
            string action = isTrialAvailable ? "Start Trial" : "Upgrade";
            // With no trial available and feature "Scan", the label is "Scan.Upgrade.Close". The
            // web step here is "Close", while the classic counterpart uses "Closed".
            string label = feature + "." + action + "." + "Close";

            MSAnalytics.TrackWebEvent(
                "PremiumFeature" + "." + "Close",
                MSAnalytics.ModuleString + "." + "App.Conversion Window",
                label
            );
        }

        public void TrackSaveAsClicked()
        {
            // All the SaveAs events share action "SaveAs" and category "Save As". Only the label
            // tells apart click, view, cloud save, local save, success and failure.
            MSAnalytics.TrackEvent(
                "SaveAs",
                "Save As",
                null,
                "SaveAs.Click");
        }
        public void TrackSaveAsView()
        {
            MSAnalytics.TrackEvent(
                "SaveAs",
                "Save As",
                null,
                "SaveAs.View");
        }
        public void TrackCloudSave()
        {
            MSAnalytics.TrackEvent(
                "SaveAs",
                "Save As",
                null,
                "SaveAs.TelreZo.Save");
        }
        public void TrackLocalSave()
        {
            MSAnalytics.TrackEvent(
                "SaveAs",
                "Save As",
                null,
                "SaveAs.FileBrowser.Save");
        }

        /// <summary>
        /// The label joins the status and both extensions with spaces. "docx" to "pdf" gives
        /// "SaveAs.Save.Successful docx to pdf", and a null extension concatenates as empty.
        /// </summary>
        public void TrackSaveSuccess(string currentExtension, string destinationExtension)
        {
            MSAnalytics.TrackEvent(
                "SaveAs",
                "Save As",
                null,
                "SaveAs.Save.Successful" + " " + currentExtension + " to " + destinationExtension);
        }

        public void TrackSaveFailed(string currentExtension, string destinationExtension)
        {
            // Built the same way as the success label, for example "SaveAs.Save.Failed docx to
            // pdf".
            string failedToSave = "SaveAs.Save.Failed" + " " + currentExtension + " to " + destinationExtension;
            MSAnalytics.TrackEvent(
                "SaveAs",
                "Save As",
                null,
                failedToSave);
        }

        public void TrackMultiplePlansDialogView(string clickedBy, bool isTrialAvailable)
        {
            // Category "MultiplePlansDialog.Start Trial" or "MultiplePlansDialog.Upgrade"; the
            // label is the module string, a dot and clickedBy.
            MSAnalytics.TrackEvent(
                string.Format("MultiplePlansDialog.{0}", "View"),
                string.Format("MultiplePlansDialog.{0}", isTrialAvailable ? "Start Trial" : "Upgrade"),
                null,
                MSAnalytics.ModuleString + "." + clickedBy);
        }

        public void TrackMultiplePlansDialogClosed(string clickedBy, bool isTrialAvailable)
        {
            MSAnalytics.TrackEvent(
                string.Format("MultiplePlansDialog.{0}", "Closed"),
                string.Format("MultiplePlansDialog.{0}", isTrialAvailable ? "Start Trial" : "Upgrade"),
                null,
                MSAnalytics.ModuleString + "." + clickedBy);
        }

        public void TrackMultiplePlansDialogButtonClicked(string clickedBy, bool isTrialAvailable, string planName)
        {
            // The label is the module string, clickedBy and planName joined by dots.
            MSAnalytics.TrackEvent(
                "SubscribeButton.Clicked",
                string.Format("MultiplePlansDialog.{0}", isTrialAvailable ? "Start Trial" : "Upgrade"),
                null,
                MSAnalytics.ModuleString + "." + clickedBy + "." + planName);
        }


        /// <summary>
        /// Track the display of the Quick Save dialog
        /// </summary>
        public void TrackQuickSave(string clickedBy)
        {
            MSAnalytics.TrackEvent(
                "QuickSave.View",
                "Save As",
                new Dictionary<Dimension, string>
                {
                    {Dimension.CLICKED_BY, clickedBy}
                });
        }

        /// <summary>
        /// Track the acceptance of the Quick Save dialog
        /// </summary>
        public void TrackQuickSaveOk()
        {
            MSAnalytics.TrackEvent(
                "QuickSave.Ok",
                "Save As");
        }

        /// <summary>
        /// Track the closing of the Quick Save dialog
        /// </summary>
        public void TrackQuickSaveCancel(bool loggedIn)
        {
            MSAnalytics.TrackEvent(
                "QuickSave.Cancel",
                "Save As",
                new Dictionary<Dimension, string>
                {
                    {Dimension.LOGGED_IN, loggedIn.ToString()}
                });
        }

        /// <summary>
        /// This method is private and reached only through
        /// TrackAllMultiplePlansDialogButtonClicked, which sends the classic event first.
        /// </summary>
        private void TrackWebMultiplePlansDialogButtonClicked(string clickedBy, bool isTrialAvailable, string planName)
        {
            MSAnalytics.TrackWebEvent(
                 "SubscribeButton.Clicked",
                 string.Format("MultiplePlansDialog.{0}", isTrialAvailable ? "Start Trial" : "Upgrade"),
                MSAnalytics.ModuleString + "." + clickedBy + "." + planName
                );
        }

        /// <summary>
        /// Reached only through TrackAllMultiplePlansDialogView, after the classic view event.
        /// </summary>
        private void TrackWebMultiplePlansDialogView(string clickedBy, bool isTrialAvailable)
        {
            MSAnalytics.TrackWebEvent(
                string.Format("MultiplePlansDialog.{0}", "View"),
                string.Format("MultiplePlansDialog.{0}", isTrialAvailable ? "Start Trial" : "Upgrade"),
                MSAnalytics.ModuleString + "." + clickedBy
                );
        }

        /// <summary>
        /// Reached only through TrackAllMultiplePlansDialogClosed, after the classic close event.
        /// </summary>
        private void TrackWebMultiplePlansDialogClosed(string clickedBy, bool isTrialAvailable)
        {
            MSAnalytics.TrackWebEvent(
                 string.Format("MultiplePlansDialog.{0}", "Closed"),
                 string.Format("MultiplePlansDialog.{0}", isTrialAvailable ? "Start Trial" : "Upgrade"),
                 MSAnalytics.ModuleString + "." + clickedBy
                 );
        }

        /// <summary>
        /// Track click in the winback Extend license button.
        /// </summary>
        public void TrackWinBackBanderolButtonClicked(int daysLeft)
        {
            // daysLeft is the label through int.ToString(), which uses the current culture's
            // negative sign for values below zero.
            MSAnalytics.TrackEvent(
               "banderol.extend-license",
               "winback-customer",
               null,
               daysLeft.ToString());
        }

        /// <summary>
        /// Track closed winback banderol
        /// </summary>
        public void TrackWinBackBanderolClosed(int daysLeft)
        {
            MSAnalytics.TrackEvent(
                "banderol.closed",
                "winback-customer",
                null,
                daysLeft.ToString());
        }

        /// <summary>
        /// Track the view of the banderol
        /// </summary>
        public void TrackWinBackBanderolView(int daysLeft)
        {
            MSAnalytics.TrackEvent(
                "banderol.view",
                "winback-customer",
                null,
                daysLeft.ToString());
        }

        /// <summary>
        /// Track the click on the dialog's button "Extend License"
        /// </summary>
        public void TrackWinBackDialogExtendLicenseClicked(int daysLeft)
        {
            MSAnalytics.TrackEvent(
                "renew-license.extend-license",
                "winback-customer",
                null,
                daysLeft.ToString());
        }

        /// <summary>
        /// Track the click on the dialog's button "Not Now"
        /// </summary>
        public void TrackWinBackDialogNotNowClicked(int daysLeft)
        {
            MSAnalytics.TrackEvent(
                "renew-license.not-now",
                "winback-customer",
                null,
                daysLeft.ToString());
        }

        /// <summary>
        /// Track the dialog close.
        /// </summary>
        public void TrackWinBackDialogClosed(int daysLeft)
        {
            MSAnalytics.TrackEvent(
                "renew-license.closed",
                "winback-customer",
                null,
                daysLeft.ToString());
        }

        /// <summary>
        /// Track open file event.
        /// </summary>
        public void TrackOpenFile(string fileType)
        {
            // The file type itself is the action, so every distinct value becomes a separate
            // action under "Open File".
            MSAnalytics.TrackEvent(
                        fileType,
                        "Open File"
                    );
        }

        /// <summary>
        /// Track open Template event.
        /// </summary>
        public void TrackOpenTemplate(string templateName)
        {
            // The template name is the action, so every distinct name becomes a separate action
            // under "Open Template".
            MSAnalytics.TrackEvent(
                        templateName,
                        "Open Template"
                    );
        }

        /// <summary>
        /// Track view of the fallback dialog
        /// </summary>
        public void TrackFallbackDialogView(string label)
        {
            // The caller's label is passed through; the view, close and buy events share the
            // FallbackDialog category.
            MSAnalytics.TrackEvent(
                "FallbackDialog.View",
                "FallbackDialog",
                null,
                label
            );
        }

        /// <summary>
        /// Track closed fallback dialog
        /// </summary>
        public void TrackFallbackDialogClosed(string label)
        {
            MSAnalytics.TrackEvent(
                "FallbackDialog.Closed",
                "FallbackDialog",
                null,
                label
            );
        }

        /// <summary>
        /// Track the click on the buy button of the fallback dialog
        /// </summary>
        public void TrackFallbackDialogButtonClicked(string label)
        {

            MSAnalytics.TrackEvent(
                "BuyButton.Clicked",
                "FallbackDialog",
                null,
                label
            );
        }

        public void TrackOnBoardingView(string featureId)
        {
            // The label is the feature id followed by ".View". The close event below uses ".CLOSE"
            // in capitals, and labels are matched exactly as sent.
            MSAnalytics.TrackEvent(
                "OnBoardingView",
                "OnBoarding",
                null,
                $"{featureId}.View"
            );
        }
        public void TrackOnBoardingClose(string featureId)
        {
            MSAnalytics.TrackEvent(
                "OnBoardingClose",
                "OnBoarding",
                null,
                $"{featureId}.CLOSE"
                );
        }

        public void TrackOnBoardingButtonClick(string label)
        {
            MSAnalytics.TrackEvent(
                "OnBoardingButtonClick",
                "OnBoarding",
                null,
                label
                );
        }

        /// <summary>
        /// Track Mobile Promo Button Clicked event
        /// </summary>
        public void TrackMobilePromoButtonClicked()
        {
            // All the mobile promo events share this action and category. CLICKED_BY says how the
            // dialog appeared ("IconClick" or "SessionResume"), and the label says what happened.
            MSAnalytics.TrackEvent(
                "MobilePromo",
                "Promotions",
                new Dictionary<Dimension, string>
                {
                    {Dimension.CLICKED_BY, "IconClick"}
                },
                "MobileDialog.View"
                );
        }

        /// <summary>
        /// Track Mobile Promo Button Clicked Close event
        /// </summary>
        public void TrackMobilePromoButtonClickedClose()
        {
            MSAnalytics.TrackEvent(
                "MobilePromo",
                "Promotions",
                new Dictionary<Dimension, string>
                {
                    {Dimension.CLICKED_BY, "IconClick"}
                },
                "MobileDialog.Close"
            );
        }

        /// <summary>
        /// Track Mobile Promo Auto Display Event
        /// </summary>
        public void TrackMobilePromoAutoDisplay()
        {
            MSAnalytics.TrackEvent(
                "MobilePromo",
                "Promotions",
                new Dictionary<Dimension, string>
                {
                    {Dimension.CLICKED_BY, "SessionResume"}
                },
                "MobileDialog.View"
            );
        }

        /// <summary>
        /// Track Mobile Promo Auto Display Close
        /// </summary>
        public void TrackMobilePromoAutoDisplayClose()
        {
            MSAnalytics.TrackEvent(
                "MobilePromo",
                "Promotions",
                new Dictionary<Dimension, string>
                {
                    {Dimension.CLICKED_BY, "SessionResume"}
                },
                "MobileDialog.Close"
            );
        }

        /// <summary>
        /// Track Mobile Promo AutoClick Get it on Close Event
        /// </summary>
        public void TrackMobilePromoAutoDisplayGotItClickedOnClose()
        {
            MSAnalytics.TrackEvent(
                "MobilePromo",
                "Promotions",
                new Dictionary<Dimension, string>
                {
                    {Dimension.CLICKED_BY, "SessionResume"}
                },
                "MobileDialog.GotIt"
            );
        }

        public void TrackDownloadNotificationDisplay()
        {
            // The download notification events share action and category, and the label carries
            // the step: View, Close, Dismiss, SettingsClicked or FileOpen.
            MSAnalytics.TrackEvent(
                "DownloadNotification",
                "Promotions",
                null,
                "DownloadNotification.View"
            );
        }

        public void TrackDownloadNotificationClose()
        {
            MSAnalytics.TrackEvent(
                "DownloadNotification",
                "Promotions",
                null,
                "DownloadNotification.Close"
            );
        }

        public void TrackDownloadNotificationDismiss()
        {
            MSAnalytics.TrackEvent(
                "DownloadNotification",
                "Promotions",
                null,
                "DownloadNotification.Dismiss"
            );
        }

        public void TrackDownloadNotificationSettingsClicked()
        {
            MSAnalytics.TrackEvent(
                "DownloadNotification",
                "Promotions",
                null,
                "DownloadNotification.SettingsClicked"
            );
        }

        public void TrackDownloadNotificationFileOpenClicked()
        {
            MSAnalytics.TrackEvent(
                "DownloadNotification",
                "Promotions",
                null,
                "DownloadNotification.FileOpen"
            );
        }

        /// <summary>
        /// Track AutoSave action when auto save was enabled.
        /// </summary>
        public void TrackAutoSaveOnForDriveFile()
        {
            MSAnalytics.TrackEvent(
                "AutoSaveOnForDriveFile",
                "AutoSave");
        }

        /// <summary>
        /// Track AutoSave action when auto save was turned off.
        /// </summary>
        public void TrackAutoSaveOnToOffForDriveFile()
        {
            MSAnalytics.TrackEvent(
                "AutoSaveOnToOffForDriveFile",
                "AutoSave");
        }

        /// <summary>
        /// Track AutoSave toggle click action.
        /// </summary>
        public void TrackAutoSaveToggleClick()
        {
            MSAnalytics.TrackEvent(
                "AutoSaveToggle.Click",
                "AutoSave");
        }

        /// <summary>
        /// Track AutoSave turn on dialog error code.
        /// </summary>
        public void TrackAutoSaveToggleDialogError(string error)
        {
            // The error text goes into ERROR_CODE; the other AutoSave events carry no dimensions.
            MSAnalytics.TrackEvent(
                "AutoSaveToggle.Dialog.Error",
                "AutoSave",
                new Dictionary<Dimension, string>
                {
                    {Dimension.ERROR_CODE, error}
                });
        }

        /// <summary>
        /// Track event when user clicks main Share button on Home tab.
        /// </summary>
        public void TrackHomeTabShareButtonClicked()
        {
            MSAnalytics.TrackEvent(
                "HomeTabButton.Clicked",
                "Share");
        }

        /// <summary>
        /// Track event when user clicks to copy the shareable link for the file to his clipboard.
        /// </summary>
        public void TrackHomeTabCopyShareableLinkClicked()
        {
            MSAnalytics.TrackEvent(
                "HomeTabDropdown.CopyShearableLink.Clicked",
                "Share");
        }

        /// <summary>
        /// Track event when user clicks to share the file by e-mail as attachment.
        /// </summary>
        public void TrackHomeTabEmailAsAttachmentClicked()
        {
            MSAnalytics.TrackEvent(
                "HomeTabDropdown.EmailAsAttachment.Clicked",
                "Share");
        }

        /// <summary>
        /// Track event when user clicks to zip file and share it by e-mail as attachment.
        /// </summary>
        public void TrackHomeTabZipAndEmailAsAttachmentClicked()
        {
            MSAnalytics.TrackEvent(
                "HomeTabDropdown.ZipAndEmailAsAttachment.Clicked",
                "Share");
        }

        public void TrackWelcomeOnboardingView()
        {
            // Same action and category as TrackOnBoardingView but with no label, so reports
            // separate welcome onboarding from feature onboarding only by the missing label.
            MSAnalytics.TrackEvent(
                "OnBoardingView",
                "OnBoarding");
        }

        public void TrackWelcomeOnboardingButtonClick()
        {
            // Same action and category as TrackOnBoardingButtonClick but with no label.
            MSAnalytics.TrackEvent(
                "OnBoardingButtonClick",
                "OnBoarding");
        }

        public void TrackMultiplePlansOnboardingNoPurchase(string clickedBy, bool isTrialAvailable)
        {
            // Same category and label shape as the multiple-plans view, with
            // "MultiplePlansDialog.NoPurchase" as the action.
            MSAnalytics.TrackEvent(
                string.Format("MultiplePlansDialog.{0}", "NoPurchase"),
                string.Format("MultiplePlansDialog.{0}", isTrialAvailable ? "Start Trial" : "Upgrade"),
                null,
                MSAnalytics.ModuleString + "." + clickedBy);
        }

        public void TrackSignUp(string clickedBy)
        {
            // The classic sign-up event has no label; clickedBy is its only dimension.
            MSAnalytics.TrackEvent(
                "Sign up",
                "Login",
                new Dictionary<Dimension, string>
                {
                    { Dimension.CLICKED_BY, clickedBy }
                });

            // The web event passes null for the label, and clickedBy travels as a WebDimension.
            MSAnalytics.TrackWebEvent(
                "Sign up",
                "Login",
                null,
                new Dictionary<WebDimension, string>
                {
                    { WebDimension.CLICKED_BY, clickedBy }
                });
        }

        public void TrackConvertCreateFromImagesClicked()
        {
            // The create events carry no label or dimensions; the action alone names the source.
            MSAnalytics.TrackEvent("ConvertCreateFromImagesClicked", "Create");
        }

        public void TrackConvertCreateFromOfficeDocumentsClicked()
        {
            MSAnalytics.TrackEvent("ConvertCreateFromOfficeDocumentsClicked", "Create");
        }

        public void TrackConvertCreateFromScannerClicked()
        {
            MSAnalytics.TrackEvent("ConvertCreateFromScannerClicked", "Create");
        }

        public void TrackConvertCreateFromClipboardImageClicked()
        {
            MSAnalytics.TrackEvent("ConvertCreateFromClipboardImageClicked", "Create");
        }

        public void TrackFileCreateCombineFilesClicked()
        {
            MSAnalytics.TrackEvent("FileCreateCombineFilesClicked", "Create");
        }

        public void TrackFileCreateFromBlankClicked()
        {
            MSAnalytics.TrackEvent("FileCreateFromBlankClicked", "Create");
        }

        public void TrackFileCreateFromClipboardImageClicked()
        {
            MSAnalytics.TrackEvent("FileCreateFromClipboardImageClicked", "Create");
        }

        public void TrackFileCreateFromImagesClicked()
        {
            MSAnalytics.TrackEvent("FileCreateFromImagesClicked", "Create");
        }

        public void TrackFileCreateFromOfficeDocumentsClicked()
        {
            MSAnalytics.TrackEvent("FileCreateFromOfficeDocumentsClicked", "Create");
        }

        public void TrackFileCreateFromScannerClicked()
        {
            MSAnalytics.TrackEvent("FileCreateFromScannerClicked", "Create");
        }

        public void TrackHeaderHomeButtonClicked()
        {
            // Interpolating the module string gives an empty string when it is null, so this label
            // is never null.
            MSAnalytics.TrackEvent(
                "HeaderHomeButtonClicked",
                "HomeScreen",
                null,
                $"{MSAnalytics.ModuleString}");
        }

        public void TrackFileMenuItemClicked(string itemId)
        {
            // itemId is used as given as the action prefix, so "Save" gives "Save.Clicked". The
            // label is the module string.
            MSAnalytics.TrackEvent(
                itemId + ".Clicked",
                "FileMenuItems",
                null,
                $"{MSAnalytics.ModuleString}");
        }

        public void TrackFileTabClicked()
        {
            MSAnalytics.TrackEvent(
                "FileTabClicked",
                "Ribbon",
                null,
                $"{MSAnalytics.ModuleString}");
        }

        public void TrackCreatePdfFromTXT()
        {
            // The action alone names the source format under "CreatePDF".
            MSAnalytics.TrackEvent("CreateFromTXT", "CreatePDF");
        }

        public void TrackCreatePdfFromDOC()
        {
            MSAnalytics.TrackEvent("CreateFromDOC", "CreatePDF");
        }

        public void TrackCreatePdfFromXLS()
        {
            MSAnalytics.TrackEvent("CreateFromXLS", "CreatePDF");
        }

        public void TrackCreatePdfFromPPT()
        {
            MSAnalytics.TrackEvent("CreateFromPPT", "CreatePDF");
        }

        public void TrackDocumentsUnknownXmlTag(string xmlTag)
        {
            // The unknown tag name is the label, while the action and category stay fixed.
            MSAnalytics.TrackEvent(
                "UnknownDocxTag",
                "Library",
                null,
                xmlTag);
        }

        public void TrackOrderCompleteDisplayed(string label)
        {
            // The OrderComplete and MandatoryLogin events all use category "Login", and the
            // caller's label is passed through unchanged.
            MSAnalytics.TrackEvent("OrderCompleteDisplayed", "Login", null, label);
        }

        public void TrackOrderCompleteCreateAnAccountClicked(string label)
        {
            MSAnalytics.TrackEvent("OrderCompleteCreateAnAccountClicked", "Login", null, label);
        }

        public void TrackOrderCompleteSignInClicked(string label)
        {
            MSAnalytics.TrackEvent("OrderCompleteSignInClicked", "Login", null, label);
        }

        public void TrackSuccessfullyStartedMandatoryLogin()
        {
            MSAnalytics.TrackEvent("SuccessfullyStartedMandatoryLogin", "Login");
        }

        public void TrackMandatoryLoginCreateAccountDisplayed(string label)
        {
            MSAnalytics.TrackEvent("MandatoryLoginCreateAccountDisplayed", "Login", null, label);
        }

        public void TrackMandatoryLoginSignInDisplayed(string label)
        {
            MSAnalytics.TrackEvent("MandatoryLoginSignInDisplayed", "Login", null, label);
        }

        public void TrackMandatoryLoginCloseClicked(string step, string label)
        {
            // The step is spliced into the action, so step "SignIn" gives
            // "MandatoryLoginSignInCloseClicked". A null step concatenates as empty and gives
            // "MandatoryLoginCloseClicked".
            MSAnalytics.TrackEvent("MandatoryLogin" + step + "CloseClicked", "Login", null, label);
        }

        public void TrackMandatoryLoginCreateAccountCreate(string label)
        {
            MSAnalytics.TrackEvent("MandatoryLoginCreateAccountCreate", "Login", null, label);
        }

        public void TrackMandatoryLoginCreateAccountSignInClicked(string label)
        {
            MSAnalytics.TrackEvent("MandatoryLoginCreateAccountSignInClicked", "Login", null, label);
        }

        public void TrackMandatoryLoginCreateAccountPrivacyPolicyClicked(string label)
        {
            MSAnalytics.TrackEvent("MandatoryLoginCreateAccountPrivacyPolicyClicked", "Login", null, label);
        }

        public void TrackSuccessfullyFinishedMandatoryLogin(string label)
        {
            MSAnalytics.TrackEvent("SuccessfullyFinishedMandatoryLogin", "Login", null, label);
        }

        public void TrackMandatoryLoginSignInRegisterNowClicked(string label)
        {
            MSAnalytics.TrackEvent("MandatoryLoginSignInRegisterNowClicked", "Login", null, label);
        }

        public void TrackMandatoryLoginSignInForgotPasswordClicked(string label)
        {
            MSAnalytics.TrackEvent("MandatoryLoginSignInForgotPasswordClicked", "Login", null, label);
        }

        public void TrackMandatoryLoginSignInPrivacyPolicyClicked(string label)
        {
            MSAnalytics.TrackEvent("МandatoryLoginSignInPrivacyPolicyClicked", "Login", null, label);
        }

        public void TrackMandatoryLoginSignInSignIn(string label)
        {
            MSAnalytics.TrackEvent("MandatoryLoginSignInSignIn", "Login", null, label);
        }
    }
}
