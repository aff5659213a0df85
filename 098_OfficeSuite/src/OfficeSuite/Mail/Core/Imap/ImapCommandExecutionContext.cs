/*
 * Command context that hands the IMAP client to commands executed through it.
 */
using OfficeSuite.Organizer.Core.Sync;

namespace OfficeSuite.Mail.Core.Imap;

internal class ImapCommandExecutionContext : CommandExecutionContext
{
	public IImapClient ImapClient { get; }

	public ImapCommandExecutionContext(IImapClient imapClient)
	{
		ImapClient = imapClient;
	}
}
