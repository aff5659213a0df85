/*
 * Supplies fixed analytics settings through IMSAnalyticsConfig: an account id, an application
 * name, and analytics turned on.
 */
namespace OfficeSuite.ApplicationLauncher.Analytics
{
    public class UwpLauncherAnalyticsConfig : MiraLor.Utils.Analytics.IMSAnalyticsConfig
    {
        public string AccountId { get; } = "UA-XXXXXXXX-X";
        public string ApplicationName { get; } = "OfficeSuiteUwpLauncher";

        /// <summary>
        /// This is get-only and starts as true, so callers cannot switch analytics off through this
        /// class.
        /// </summary>
        public bool AreAnalyticsEnabled { get; } = true;
    }
}
