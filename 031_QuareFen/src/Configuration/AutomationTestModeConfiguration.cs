namespace QuareFen.Configuration
{
    /// <summary>
    /// Provides strongly bound access to configuration values used to enable and to configure
    /// <see cref="ApplicationEnvironment.UiTestAutomationMode"/>.
    /// </summary>
    public class AutomationTestModeConfiguration
    {
        /// <summary>
        /// Gets a state equivalent to <see cref="ApplicationEnvironment.UiTestAutomationMode"/> with nothing set.
        /// </summary>
        public static AutomationTestModeConfiguration Disabled { get; } = new(false, false, false, false, false, false, false, false);
        /// <summary>
        /// The feature flags matter only while isEnabled is true. Each Enabled property returns
        /// true when the mode is off, so normal runs show everything. With the mode on, a feature
        /// shows only if its own flag is set. For example, isEnabled true with enableDialogs false
        /// gives DialogsEnabled false, while isEnabled false gives true whatever enableDialogs
        /// holds.
        /// </summary>
        private readonly bool isEnabled;
        private readonly bool enableDialogs;
        private readonly bool enableCallouts;
        private readonly bool enablePostLoadActions;
        private readonly bool enableCustomNotifications;
        private readonly bool enableHeaderActions;
        private readonly bool enableScrollPageIndicator;
        private readonly bool enablePinToTaskbarPrompt;

        /// <summary>
        /// Initializes a new instance of the <see cref="AutomationTestModeConfiguration"/> class.
        /// </summary>
        public AutomationTestModeConfiguration(
            bool isEnabled,
            bool enableDialogs,
            bool enableCallouts,
            bool enablePostLoadActions,
            bool enableCustomNotifications,
            bool enableHeaderActions,
            bool enableScrollPageIndicator,
            bool enablePinToTaskbarPrompt)
        {
            // All arguments are positional and share one type, so a swapped order still compiles;
            // the converter passes them by name. Disabled passes all false, which makes every
            // Enabled property return true.
            this.isEnabled = isEnabled;
            this.enableDialogs = enableDialogs;
            this.enableCallouts = enableCallouts;
            this.enablePostLoadActions = enablePostLoadActions;
            this.enableCustomNotifications = enableCustomNotifications;
            this.enableHeaderActions = enableHeaderActions;
            this.enableScrollPageIndicator = enableScrollPageIndicator;
            this.enablePinToTaskbarPrompt = enablePinToTaskbarPrompt;
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="ApplicationEnvironment.UiTestAutomationMode"/> is enabled.
        /// </summary>
        public bool IsEnabled => isEnabled;

        /// <summary>
        /// Determines whether modal message dialogs are to be displayed or auto-closed in automation tests.
        /// </summary>
        public bool DialogsEnabled => !isEnabled || enableDialogs;

        /// <summary>
        /// Determines whether callout messages are to be displayed or auto-closed in automation tests.
        /// </summary>
        public bool CalloutsEnabled => !isEnabled || enableCallouts;

        /// <summary>
        /// Determines whether post-load actions are to be displayed or auto-closed in automation tests.
        /// </summary>
        public bool PostLoadActionsEnabled => !isEnabled || enablePostLoadActions;

        /// <summary>
        /// Determines whether custom notifications are to be displayed or auto-closed in automation tests.
        /// </summary>
        public bool CustomNotificationsEnabled => !isEnabled || enableCustomNotifications;

        /// <summary>
        /// Determines whether header action indicators are to be displayed or auto-closed in automation tests.
        /// </summary>
        public bool HeaderActionsEnabled => !isEnabled || enableHeaderActions;

        /// <summary>
        /// Determines whether the new scroll page indicator panel is to be displayed or ignored in automation tests.
        /// </summary>
        public bool ScrollPageIndicatorEnabled => !isEnabled || enableScrollPageIndicator;

        /// <summary>
        /// Determines whether the pin to taskbar prompt is to be displayed or auto-closed in automation tests.
        /// </summary>
        public bool PinToTaskbarPromptEnabled => !isEnabled || enablePinToTaskbarPrompt;
    }
}
