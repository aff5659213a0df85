/*
 * Holds the action names sent with analytics events as compile-time string constants in a nested
 * Action class, covering account setup, auto-discovery, calendar connection, import, translation
 * and per-user or per-email limits.
 */
namespace OfficeSuite.Organizer.Common.Constants
{
    public static class ApplicationAnalytics
    {
        public static class Action
        {
            /// <summary>
            /// Being const, these strings are compiled into each calling assembly, so changing one
            /// only takes effect in callers once they are rebuilt.
            /// </summary>
            public const string AccountWizardStarted = "Account Wizard Started";
            public const string AccountSetupCompleted = "Account Setup Completed";
            public const string AccountSetupCancelled = "Account Setup Cancelled";
            public const string AccountSetupFailed = "Account Setup Failed";

            public const string AddMailAccountSuccessful = "Add Mail Account Successful";
            public const string AddMailAndCalendarAccountSuccessful = "Add Mail and Calendar Account Successful";

            public const string AutoDiscoveryResult = "Auto-Discovery Result";
            public const string SwitchedToManualSetup = "Switched to Manual Setup";
            public const string ChooseServerProvider = "Choose Server Provider";

            public const string ConnectCalendarCompleted = "Connect Calendar Completed";
            public const string ConnectCalendarFailed = "Connect Calendar Failed";

            public const string AddCalendarCompleted = "Add Calendar Completed";
            public const string AddCalendarFailed = "Add Calendar Failed";

            public const string ImportWizardStarted = "Import Wizard Started";
            public const string ImportSourceSelected = "Import Source Selected";
            public const string ImportFinishedSuccessfully = "Import Finished Successfully";
            public const string ImportFailed = "Import Failed";

            /// <summary>
            /// These three values are single words with no spaces, unlike the title-case,
            /// space-separated names above, and receivers get the text exactly as written.
            /// </summary>
            public const string EmailTranslated = "EmailTranslated";

            public const string LimitPerUserReached = "LimitPerUserReached";
            public const string LimitPerEmailReached = "LimitPerEmailReached";
        }
    }
}
