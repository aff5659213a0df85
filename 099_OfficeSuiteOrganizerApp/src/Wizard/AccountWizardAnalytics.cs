/*
 * Analytics collected during one wizard run: the auto-configuration result and the failed mail
 * server connection tests, a list that starts empty.
 */
using System.Collections.Generic;
using OfficeSuite.Mail.Common.DataTransfer;

namespace OfficeSuite.Organizer.App.Wizard;

public class AccountWizardAnalytics
{
    public AutoConfigurationAnalytics AutoConfiguration { get; set; }
    public IList<ConnectionTestResult> FailedMailServerConnectionAttempts = new List<ConnectionTestResult>();
}
