/*
 * Groups fixed analytics strings into two nested classes: Category names the area an event belongs
 * to, and Action names what happened in the account wizard.
 */
namespace OfficeSuite.Mail.Common.Constants
{
    public static class MailAnalytics
    {
        /// <summary>
        /// Event category labels; each is a const string, so its value is compiled into any
        /// assembly that references it.
        /// </summary>
        public static class Category
        {
            public const string AccountWizard = "OfficeSuite Mail - Account Wizard";

            public const string UpgradeToPremium = "OfficeSuite Mail - Upgrade to Premium";
        }

        public static class Action
        {
            /// <summary>
            /// Four outcomes (started, completed, failed, cancelled) for the first-account flow,
            /// mirrored below for the change-account flow.
            /// </summary>
            public const string AccountWizardStartedFirstAccount = "Account Wizard Started (First Account)";
            public const string AccountWizardCompletedFirstAccount = "Account Wizard Completed (First Account)";
            public const string AccountWizardFailedFirstAccount = "Account Wizard Failed (First Account)";
            public const string AccountWizardCancelledFirstAccount = "Account Wizard Cancelled (First Account)";

            public const string AccountWizardStartedChangeAccount = "Account Wizard Started (Change Account)";
            public const string AccountWizardCompletedChangeAccount = "Account Wizard Completed (Change Account)";
            public const string AccountWizardFailedChangeAccount = "Account Wizard Failed (Change Account)";
            public const string AccountWizardCancelledChangeAccount = "Account Wizard Cancelled (Change Account)";
        }
    }
}
