/*
 * Builds the Analytic records that the account wizard reports, with one method per kind of event.
 * Each record pairs an event text with a group text and carries the user's email as a dimension.
 * The setup events put the first-or-additional choice into the group text, while the
 * auto-discovery and server-choice events use fixed groups. Nothing is sent here; the caller
 * passes each result on to tracking.
 */
using OfficeSuite.Organizer.Wpf.Analytics;

namespace OfficeSuite.Organizer.App.Wizard.Services
{
    internal class AccountWizardAnalyticsFactory
    {
        public Analytic CreateSetupAnalytic(bool firstTime, string email)
        {
            // The group text depends only on firstTime: true gives "Mail Account Setup (First
            // Account)" and false gives "Mail Account Setup (Additional Account)". The same choice
            // recurs in the other setup methods, so all setup events of one run share a group.
            return new Analytic("Setup", $"Mail Account Setup ({(firstTime ? "First" : "Additional")} Account)", new[] { (MiraLor.Utils.Analytics.Dimension.User, email) });
        }

        // Mail account setup cancelled
        public Analytic CreateSetupCancelledAnalytic(bool firstTime, string email, AccountWizardPage accountWizardPage)
        {
            return new Analytic($"Setup cancelled ({accountWizardPage})", $"Mail Account Setup ({(firstTime ? "First" : "Additional")} Account)", new[] { (MiraLor.Utils.Analytics.Dimension.User, email) });
        }

        // Mail account setup failed
        public Analytic CreateSetupFailedAnalytic(bool firstTime, string email, AccountWizardPage accountWizardPage, string errorCode)
        {
            // Unlike the other events, this one carries two dimensions, the email and the error
            // code, so each failed attempt can be told apart by its reason.
            return new Analytic($"Setup failed ({accountWizardPage})", $"Mail Account Setup ({(firstTime ? "First" : "Additional")} Account)", new[] { (MiraLor.Utils.Analytics.Dimension.User, email), (MiraLor.Utils.Analytics.Dimension.MailSetupFailedReason, errorCode) });
        }

        // Mail account setup successful
        public Analytic CreateSetupSuccessfulAnalytic(bool firstTime, string email)
        {
            return new Analytic("Setup Successfully Added Account", $"Mail Account Setup ({(firstTime ? "First" : "Additional")} Account)", new[] { (MiraLor.Utils.Analytics.Dimension.User, email) });
        }

        // Mail account setup successful, with calendar
        public Analytic CreateSetupSuccessfulWithCalendarAccountAnalytic(bool firstTime, string email)
        {
            return new Analytic("Setup Successfully Added Account + Calendar", $"Mail Account Setup ({(firstTime ? "First" : "Additional")} Account)", new[] { (MiraLor.Utils.Analytics.Dimension.User, email) });
        }

        public Analytic CreateAutoConfigurationAnalytic(string email, AutoConfigurationAnalytics autoConfigurationFlag)
        {
            // The flag's enum name is placed inside the event text, so a flag named X gives
            // "Auto-discovery (X)". The caller splits combined flags and passes them here one at a
            // time.
            return new Analytic($"Auto-discovery ({autoConfigurationFlag})", "Mail Server Auto-discovery", new[] { (MiraLor.Utils.Analytics.Dimension.User, email) });
        }

        public Analytic CreateManualSetupAnalytic(string email)
        {
            return new Analytic("Switched to manual setup", "Mail Server Auto-discovery", new[] { (MiraLor.Utils.Analytics.Dimension.User, email) });
        }

        public Analytic CreateServerProviderAnalytic(string email, Common.Enums.ServerProviderType serverProvider)
        {
            // The provider type's name becomes part of the event text, which gives one distinct
            // event per provider under the "Choose Mail Server" group.
            return new Analytic($"Choose {serverProvider}", "Choose Mail Server", new[] { (MiraLor.Utils.Analytics.Dimension.User, email) });
        }
    }
}
