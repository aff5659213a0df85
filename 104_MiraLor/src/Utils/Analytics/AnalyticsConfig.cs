/*
 * Supplies the account id and application name that analytics calls use for each app and platform,
 * kept as constant pairs for a production and a test property. AnalyticsConfig is an immutable
 * holder for one such pair plus an enabled flag. Each factory method picks one pair from caller
 * flags and returns a new AnalyticsConfig. Methods with two flags choose the production pair only
 * when the build is production and the test flag is false; methods with one flag obey just the
 * test flag. The launcher method takes no flags and always returns the same pair.
 */
namespace MiraLor.Utils.Analytics
{
#region AnalyticsConfig
    /// <summary>
    /// Immutable holder: the three values are set once in the constructor and exposed through
    /// get-only properties, so a config can be shared after creation without being changed.
    /// </summary>
    public class AnalyticsConfig : IMSAnalyticsConfig
    {
        public bool AreAnalyticsEnabled { get; }
        public string AccountId { get; }
        public string ApplicationName { get; }

        /// <summary>
        /// Stores its arguments as given, with no null or format check. AreAnalyticsEnabled
        /// defaults to true, and no factory method below passes the third argument, so every config
        /// the factory builds reports analytics as enabled.
        /// </summary>
        public AnalyticsConfig(string accountId, string appName, bool areAnalyticsEnabled = true)
        {
            AccountId = accountId;
            ApplicationName = appName;
            AreAnalyticsEnabled = areAnalyticsEnabled;
        }
    }
#endregion AnalyticsConfig

#region AnalyticsConfigFactory
    /// <summary>
    /// Each Get method returns a new AnalyticsConfig on every call. When adding a product, keep
    /// each account id next to its app name, because a method passes the two as one pair and a
    /// mismatch silently reports under the wrong name.
    /// </summary>
    public static class AnalyticsConfigFactory
    {
#region WPF OfficeSuite
        /// <summary>
        /// Pair read by GetWpfOfficeSuiteMSAnalyticsConfig; the Test pair below is chosen whenever
        /// that method's test flag is set or the build is not production.
        /// </summary>
        private const string WpfOfficeSuiteMSAnalyticsProductionAccountId = "UA-00000001-1";
        private const string WpfOfficeSuiteMSAnalyticsProductionAppName = "OfficeSuiteWin";

        private const string WpfOfficeSuiteMSAnalyticsTestAccountId = "UA-00000001-6";
        private const string WpfOfficeSuiteMSAnalyticsTestAppName = "OfficeSuiteApp_Test_Property";


        // WPF OS Web
        private const string WpfOfficeSuiteWebAnalyticsProductionAccountId = "UA-00000002-1";
        /// <summary>
        /// Web pair for WPF OfficeSuite, read only by GetWpfOfficeSuiteWebAnalyticsConfig, which
        /// applies the same two-flag rule as the in-app pair above.
        /// </summary>
        private const string WpfOfficeSuiteWebAnalyticsProductionAppName = "[PROD] OfficeSuite";

        private const string WpfOfficeSuiteWebAnalyticsTestAccountId = "UA-00000002-4";
        private const string WpfOfficeSuiteWebAnalyticsTestAppName = "[TEST] OfficeSuite";
#endregion

#region UWP PDFEditor
        /// <summary>
        /// Read by GetUwpPdfEditorMSAnalyticsConfig, which has no build-type argument, so these
        /// Production values are used whenever the test flag is false.
        /// </summary>
        private const string UwpPdfEditorMSAnalyticsProductionAccountId = "UA-00000001-4";
        private const string UwpPdfEditorMSAnalyticsProductionAppName = "[UWP] PDF Extra App";

        private const string UwpPdfEditorMSAnalyticsTestAccountId = "UA-00000001-9";
        private const string UwpPdfEditorMSAnalyticsTestAppName = "PDF Extra App UWP Test_Property";
#endregion UWP PDFEditor

#region WPF PDFEditor
        private const string WpfPdfEditorMSAnalyticsProductionAccountId = "UA-00000001-5";
        private const string WpfPdfEditorMSAnalyticsProductionAppName = "[WPF] PDF Extra App";

        private const string WpfPdfEditorMSAnalyticsTestAccountId = "UA-00000001-8";
        private const string WpfPdfEditorMSAnalyticsTestAppName = "PDF Extra App Test_Property";

        /// <summary>
        /// Web pair for the WPF PDF editor, read by GetWpfPdfEditorWebAnalyticsConfig.
        /// </summary>
        private const string WpfPdfEditorWebAnalyticsProductionAccountId = "UA-00000003-1";
        private const string WpfPdfEditorWebAnalyticsProductionAppName = "PDF Extra";

        private const string WpfPdfEditorWebAnalyticsTestAccountId = "UA-00000003-2";
        private const string WpfPdfEditorWebAnalyticsTestAppName = "PDF Extra TEST";
#endregion WPF PDFEditor

#region UWP OfficeSuite
        /// <summary>
        /// Read by GetUwpOfficeSuiteMSAnalyticsConfig; like the other UWP groups, only the test
        /// flag switches to the Test pair.
        /// </summary>
        private const string UwpOfficeSuiteMSAnalyticsProductionAccountId = "UA-00000001-2";
        private const string UwpOfficeSuiteMSAnalyticsProductionAppName = "OfficeSuiteWinUniversal";

        private const string UwpOfficeSuiteMSAnalyticsTestAccountId = "UA-00000001-7";
        private const string UwpOfficeSuiteMSAnalyticsTestAppName = "OSAppUWP_Test_Property";
#endregion UWP OfficeSuite

#region Uwp Launcher
        /// <summary>
        /// Launcher has a single pair with no Test counterpart, so GetUwpLauncherAnalyticsConfig
        /// has nothing to switch on.
        /// </summary>
        private const string UwpLauncherAccountId = "UA-00000001-2";
        private const string UwpLauncherAppName = "OfficeSuiteUwpLauncher";
#endregion Uwp Launcher

#region WPF TelreZo
        /// <summary>
        /// In the TelreZo regions the app name is declared before the account id, unlike the
        /// other regions; match by constant name, not by position.
        /// </summary>
        private const string WpfTelreZoMSAnalyticsProductionAppName = "TelreZo_WPF";
        private const string WpfTelreZoMSAnalyticsProductionAccountId = "UA-00000001-10";
        private const string WpfTelreZoMSAnalyticsTestAppName = "TelreZo_WPF_testProperty";
        private const string WpfTelreZoMSAnalyticsTestAccountId = "UA-00000001-11";
#endregion

#region UWP TelreZo
        /// <summary>
        /// Read by GetUwpTelreZoMSAnalyticsConfig.
        /// </summary>
        private const string UwpTelreZoMSAnalyticsProductionAppName = "TelreZo_UWP";
        private const string UwpTelreZoMSAnalyticsProductionAccountId = "UA-00000001-12";
        private const string UwpTelreZoMSAnalyticsTestAppName = "TelreZo_UWP_testProperty";
        private const string UwpTelreZoMSAnalyticsTestAccountId = "UA-00000001-13";
#endregion
#region New TelreZo
        /// <summary>
        /// Backs a platform-neutral TelreZo config, separate from the WPF and UWP TelreZo
        /// properties above.
        /// </summary>
        private const string NewTelreZoMSAnalyticsProductionAppName = "[PROD] TelreZo";
        private const string NewTelreZoMSAnalyticsProductionAccountId = "UA-00000004-1";
        private const string NewTelreZoMSAnalyticsTestAppName = "[TEST] TelreZo.com";
        private const string NewTelreZoMSAnalyticsTestAccountId = "UA-00000004-3";
#endregion

        /// <summary>
        /// Single-flag selection: true returns the Test pair and false the Production pair. The
        /// build type plays no part, so a non-production build still reports to production unless
        /// the caller sets the flag.
        /// </summary>
        public static IMSAnalyticsConfig GetUwpOfficeSuiteMSAnalyticsConfig(bool shouldSendAnalyticsToTestProject)
        {
            if (shouldSendAnalyticsToTestProject)
            {
                return new AnalyticsConfig(accountId: UwpOfficeSuiteMSAnalyticsTestAccountId,
                    appName: UwpOfficeSuiteMSAnalyticsTestAppName);
            }
            else
            {
                return new AnalyticsConfig(accountId: UwpOfficeSuiteMSAnalyticsProductionAccountId,
                    appName: UwpOfficeSuiteMSAnalyticsProductionAppName);
            }
        }

        /// <summary>
        /// Two-flag selection shared by the WPF and new TelreZo methods. With flag false and
        /// production true, the Production pair is returned. The other three combinations
        /// (true/true, false/false, true/false) all return the Test pair.
        /// </summary>
        public static IMSAnalyticsConfig GetWpfPdfEditorWebAnalyticsConfig(bool shouldSendAnalyticsToTestProject, bool isBuildTypeProduction)
        {
            // The OR means either condition alone is enough to pick test. Production needs both
            // the flag false and the build production.
            if (shouldSendAnalyticsToTestProject || !isBuildTypeProduction)
            {
                return new AnalyticsConfig(accountId: WpfPdfEditorWebAnalyticsTestAccountId, appName: WpfPdfEditorWebAnalyticsTestAppName);
            }
            else
            {
                return new AnalyticsConfig(accountId: WpfPdfEditorWebAnalyticsProductionAccountId, appName: WpfPdfEditorWebAnalyticsProductionAppName);
            }
        }

        /// <summary>
        /// Same two-flag rule, applied to the in-app WPF PDF editor pair.
        /// </summary>
        public static IMSAnalyticsConfig GetWpfPdfEditorMSAnalyticsConfig(bool shouldSendAnalyticsToTestProject, bool isBuildTypeProduction)
        {
            if (shouldSendAnalyticsToTestProject || !isBuildTypeProduction)
            {
                return new AnalyticsConfig(accountId: WpfPdfEditorMSAnalyticsTestAccountId,
                    appName: WpfPdfEditorMSAnalyticsTestAppName);
            }
            else
            {
                return new AnalyticsConfig(accountId: WpfPdfEditorMSAnalyticsProductionAccountId,
                    appName: WpfPdfEditorMSAnalyticsProductionAppName);
            }
        }

        /// <summary>
        /// Single-flag rule, applied to the UWP PDF editor pair.
        /// </summary>
        public static IMSAnalyticsConfig GetUwpPdfEditorMSAnalyticsConfig(bool shouldSendAnalyticsToTestProject)
        {
            if (shouldSendAnalyticsToTestProject)
            {
                return new AnalyticsConfig(accountId: UwpPdfEditorMSAnalyticsTestAccountId,
                    appName: UwpPdfEditorMSAnalyticsTestAppName);
            }
            else
            {
                return new AnalyticsConfig(accountId: UwpPdfEditorMSAnalyticsProductionAccountId,
                    appName: UwpPdfEditorMSAnalyticsProductionAppName);
            }
        }

        /// <summary>
        /// Two-flag rule, applied to the WPF OfficeSuite web pair.
        /// </summary>
        public static IMSAnalyticsConfig GetWpfOfficeSuiteWebAnalyticsConfig(bool shouldSendAnalyticsToTestProject, bool isBuildTypeProduction)
        {
            if (shouldSendAnalyticsToTestProject || !isBuildTypeProduction)
            {
                return new AnalyticsConfig(accountId: WpfOfficeSuiteWebAnalyticsTestAccountId, appName: WpfOfficeSuiteWebAnalyticsTestAppName);
            }
            else
            {
                return new AnalyticsConfig(accountId: WpfOfficeSuiteWebAnalyticsProductionAccountId, appName: WpfOfficeSuiteWebAnalyticsProductionAppName);
            }
        }

        /// <summary>
        /// Two-flag rule, applied to the WPF OfficeSuite in-app pair.
        /// </summary>
        public static IMSAnalyticsConfig GetWpfOfficeSuiteMSAnalyticsConfig(bool shouldSendAnalyticsToTestProject, bool isBuildTypeProduction)
        {
            if (shouldSendAnalyticsToTestProject || !isBuildTypeProduction)
            {
                return new AnalyticsConfig(accountId: WpfOfficeSuiteMSAnalyticsTestAccountId,
                    appName: WpfOfficeSuiteMSAnalyticsTestAppName);
            }
            else
            {
                return new AnalyticsConfig(accountId: WpfOfficeSuiteMSAnalyticsProductionAccountId,
                    appName: WpfOfficeSuiteMSAnalyticsProductionAppName);
            }
        }

        /// <summary>
        /// Takes no arguments and returns a new instance holding the same launcher pair on every
        /// call. Callers cannot route launcher analytics to a test property through this method.
        /// </summary>
        public static IMSAnalyticsConfig GetUwpLauncherAnalyticsConfig()
        {
            return new AnalyticsConfig(accountId: UwpLauncherAccountId,
                appName: UwpLauncherAppName);
        }

        /// <summary>
        /// In-app tracking property for WPF TelreZo.
        /// </summary>
        public static IMSAnalyticsConfig GetWpfTelreZoMSAnalyticsConfig(bool shouldSendAnalyticsToTestProject, bool isBuildTypeProduction)
        {
            // Same condition as the other WPF methods. For example, a debug build with the flag
            // false gives WpfTelreZoMSAnalyticsTestAccountId.
            if (shouldSendAnalyticsToTestProject || !isBuildTypeProduction)
            {
                return new AnalyticsConfig(accountId: WpfTelreZoMSAnalyticsTestAccountId,
                    appName: WpfTelreZoMSAnalyticsTestAppName);
            }
            else
            {
                return new AnalyticsConfig(accountId: WpfTelreZoMSAnalyticsProductionAccountId,
                    appName: WpfTelreZoMSAnalyticsProductionAppName);
            }
        }

        /// <summary>
        /// In-app tracking property for UWP TelreZo; only the test flag selects the test
        /// property.
        /// </summary>
        public static IMSAnalyticsConfig GetUwpTelreZoMSAnalyticsConfig(bool shouldSendAnalyticsToTestProject)
        {
            if (shouldSendAnalyticsToTestProject)
            {
                return new AnalyticsConfig(accountId: UwpTelreZoMSAnalyticsTestAccountId,
                    appName: UwpTelreZoMSAnalyticsTestAppName);
            }
            else
            {
                return new AnalyticsConfig(accountId: UwpTelreZoMSAnalyticsProductionAccountId,
                    appName: UwpTelreZoMSAnalyticsProductionAppName);
            }
        }

        /// <summary>
        /// Property for the platform-neutral TelreZo; test is used unless the build is
        /// production and the flag is false.
        /// </summary>
        public static IMSAnalyticsConfig GetNewTelreZoMSAnalyticsConfig(bool shouldSendAnalyticsToTestProject, bool isBuildTypeProduction)
        {
            if (shouldSendAnalyticsToTestProject || !isBuildTypeProduction)
            {
                return new AnalyticsConfig(accountId: NewTelreZoMSAnalyticsTestAccountId,
                    appName: NewTelreZoMSAnalyticsTestAppName);
            }
            else
            {
                return new AnalyticsConfig(accountId: NewTelreZoMSAnalyticsProductionAccountId,
                    appName: NewTelreZoMSAnalyticsProductionAppName);
            }
        }
    }
#endregion AnalyticsConfigFactory
}
