/*
 * Holds the incoming and outgoing mail connection settings, together with the result of a
 * connection test, as plain settable properties.
 */
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Core;

namespace OfficeSuite.Organizer.App.Wizard.Data
{
	public class AccountWizardMailConfiguration
	{
		public MailConnectionSettings IncomingSettings { get; set; }

		public MailConnectionSettings OutgoingSettings { get; set; }

		public ConnectionTestResult ConnectionResult { get; set; }
	}
}
