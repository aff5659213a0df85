/*
 * Carries a prefilled message and the sending account to the compose window action for a new mail.
 */
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Storage.Entities;

namespace OfficeSuite.Mail.Wpf.Core
{
	public class ComposeNewMailNotification : OpenComposeEmailWindowNotification
	{
		public MailMessageDataContext MailMessageDataContext { get; set; }
		public Account SourceAccount { get; set; }
	}
}
