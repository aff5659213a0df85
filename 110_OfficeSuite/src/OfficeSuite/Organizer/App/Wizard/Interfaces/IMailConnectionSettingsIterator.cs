/*
 * Steps through candidate mail connection settings like an enumerator.
 * TryGetNextConnectionSettingsAsync moves to the next candidate and reports whether one exists,
 * Current gives that candidate, and default incoming and outgoing settings are also available.
 */
using OfficeSuite.Organizer.App.Wizard.Services;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Mail.Core;

namespace OfficeSuite.Organizer.App.Wizard.Interfaces;

public interface IMailConnectionSettingsIterator
{
	Task<bool> TryGetNextConnectionSettingsAsync(CancellationToken cancellationToken);

	CurrentIteratorSettings Current { get; }

	MailConnectionSettings DefaultIncomingSettings { get; }

	MailConnectionSettings DefaultOutgoingSettings { get; }
}
