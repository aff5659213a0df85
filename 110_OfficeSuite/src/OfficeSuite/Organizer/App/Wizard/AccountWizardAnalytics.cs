/*
 * Collects analytics for one account wizard run: auto-configuration data and a list, initially
 * empty, of failed mail server connection tests.
 */
using System.Collections.Generic;
using OfficeSuite.Mail.Common.DataTransfer;

namespace OfficeSuite.Organizer.App.Wizard
{
    public class AccountWizardAnalytics
    {
        public AutoConfigurationAnalytics AutoConfiguration { get; set; }

        public IList<ConnectionTestResult> FailedMailServerConnectionAttempts = new List<ConnectionTestResult>();
    }
}
