/*
 * Gives the wizard mail configurations in two steps. First it returns settings that can be reached
 * without credentials, then settings that authenticate with a given credentials pair, ignoring the
 * listed certificates. Both steps can be cancelled, and default incoming and outgoing settings are
 * exposed.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Organizer.App.Wizard.Data;
using OfficeSuite.Mail.Core;

namespace OfficeSuite.Organizer.App.Wizard.Interfaces;

public interface IMailConnectionSettingsProvider
{
	Task<AccountWizardMailConfiguration> GetConnectableSettingsAsync(CancellationToken cancellationToken);

	Task<AccountWizardMailConfiguration> GetAuthenticatableSettings(MailCredentialsPair mailCredentials, IEnumerable<string> ignoredCertificates, CancellationToken cancellationToken);

	MailConnectionSettings DefaultIncomingSettings { get; }

	MailConnectionSettings DefaultOutgoingSettings { get; }
}
