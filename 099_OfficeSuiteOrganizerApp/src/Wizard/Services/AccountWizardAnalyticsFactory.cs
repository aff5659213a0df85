/*
 * Builds analytics events for the account wizard. Every event has the name "account_wizard", an
 * "action" label and a few properties. The factory holds no state, so each method only packs its
 * arguments. The first-account flag is sent as 1 or 0, and enum values are sent as their ToString
 * names.
 */
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.Analytics;

namespace OfficeSuite.Organizer.App.Wizard.Services
{
    internal class AccountWizardAnalyticsFactory
    {
        /// <summary>
        /// Records completion of setup as a whole. The mail-only and mail-plus-calendar success
        /// events are separate methods below.
        /// </summary>
        public Analytic CreateSetupCompletedAnalytic(bool firstTime, string email)
        {
            return new Analytic(
                "account_wizard",
                ("action", "Account Setup Completed"),
                ("is_first_account", firstTime ? 1 : 0),
                ("email_address", email));
        }

        /// <summary>
        /// A cancellation also records the wizard page the user left from, using the enum member's
        /// name.
        /// </summary>
        public Analytic CreateSetupCancelledAnalytic(bool firstTime, string email, AccountWizardPage accountWizardPage)
        {
            return new Analytic(
                "account_wizard",
                ("action", "Account Setup Cancelled"),
                ("is_first_account", firstTime ? 1 : 0),
                ("email_address", email),
                ("wizard_page", accountWizardPage.ToString()));
        }

        /// <summary>
        /// A failure carries both the page and the caller's error code as given. A null error code
        /// is passed through unchanged.
        /// </summary>
        public Analytic CreateSetupFailedAnalytic(bool firstTime, string email, AccountWizardPage accountWizardPage, string errorCode)
        {
            return new Analytic(
                "account_wizard",
                ("action", "Account Setup Failed"),
                ("is_first_account", firstTime ? 1 : 0),
                ("email_address", email),
                ("wizard_page", accountWizardPage.ToString()),
                ("error_code", errorCode));
        }

        /// <summary>
        /// Uses the mail-only success action. When a calendar account was added too, the next
        /// method's separate action applies instead.
        /// </summary>
        public Analytic CreateSetupSuccessfulAnalytic(bool firstTime, string email)
        {
            return new Analytic(
                "account_wizard",
                ("action", "Add Mail Account Successful"),
                ("is_first_account", firstTime ? 1 : 0),
                ("email_address", email));
        }

        public Analytic CreateSetupSuccessfulWithCalendarAccountAnalytic(bool firstTime, string email)
        {
            return new Analytic(
                "account_wizard",
                ("action", "Add Mail and Calendar Account Successful"),
                ("is_first_account", firstTime ? 1 : 0),
                ("email_address", email));
        }

        /// <summary>
        /// The calendar-URL events carry only the server URL, with no email address and no
        /// first-account flag.
        /// </summary>
        public Analytic CreateSetupSuccessfulCalDavUrlAnalytic(string caldavUrl)
        {
            return new Analytic(
                "account_wizard",
                ("action", "Add Calendar Completed"),
                ("calendar_server_url", caldavUrl));
        }

        public Analytic CreateSetupFailedCalDavUrlAnalytic(string caldavUrl)
        {
            return new Analytic(
                "account_wizard",
                ("action", "Add Calendar Failed"),
                ("calendar_server_url", caldavUrl));
        }

        /// <summary>
        /// The auto-discovery outcome is sent as the enum member's name, for example "Success" if
        /// that is the member passed.
        /// </summary>
        public Analytic CreateAutoConfigurationAnalytic(string email, AutoConfigurationAnalytics autoConfigurationFlag)
        {
            return new Analytic(
                "account_wizard",
                ("action", "Auto-Discovery Result"),
                ("email_address", email),
                ("auto_discovery_result", autoConfigurationFlag.ToString()));
        }

        public Analytic CreateManualSetupAnalytic(string email)
        {
            return new Analytic(
                "account_wizard",
                ("action", "Switched to Manual Setup"),
                ("email_address", email));
        }

        /// <summary>
        /// Records which server provider the user picked, keyed by the email address.
        /// </summary>
        public Analytic CreateServerProviderAnalytic(
            string email,
            ServerProviderType serverProvider)
        {
            return new Analytic(
                "account_wizard",
                ("action", "Choose Server Provider"),
                ("email_address", email),
                ("server_provider", serverProvider.ToString()));
        }
    }
}
