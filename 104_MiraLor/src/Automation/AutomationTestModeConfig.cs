/*
 * Holds the settings for automation test mode: feature switches, the test user, a location string,
 * the theme and a telemetry tag. Every value is set once in the constructor and exposed through
 * get-only properties.
 */
using QuareFen.Wpf.Themes;

namespace MiraLor.Automation
{
    public class AutomationTestModeConfig
    {
        public AutomationTestModeConfig(bool isEnabled, bool enablePostLoadActions, bool enableAutoDialogs, bool enableCallouts, bool enableCustomNotifications, bool enableHeaderActions, bool enableScrollPageIndicator, AutomationUserProfile automationUser, string telreZoLocation, ApplicationTheme appTheme, string automationSentryTag)
        {
            IsEnabled = isEnabled;
            EnablePostLoadActions = enablePostLoadActions;
            EnableAutoDialogs = enableAutoDialogs;
            EnableCallouts = enableCallouts;
            EnableCustomNotifications = enableCustomNotifications;
            EnableHeaderActions = enableHeaderActions;
            EnableScrollPageIndicator = enableScrollPageIndicator;
            AutomationUser = automationUser;
            TelreZoLocation = telreZoLocation;
            AppTheme = appTheme;
            // A null tag is stored as an empty string. The other strings and the profile are kept
            // as given, including null.
            AutomationSentryTag = automationSentryTag ?? string.Empty;
        }

        public bool IsEnabled { get; }
        public bool EnablePostLoadActions { get; }
        public bool EnableAutoDialogs { get; }
        public bool EnableCallouts { get; }
        public bool EnableCustomNotifications { get; }
        public bool EnableHeaderActions { get; }
        public bool EnableScrollPageIndicator { get; }
        public AutomationUserProfile AutomationUser { get; }
        public string TelreZoLocation { get; }
        public ApplicationTheme AppTheme { get; }
        public string AutomationSentryTag { get; }
    }
}
