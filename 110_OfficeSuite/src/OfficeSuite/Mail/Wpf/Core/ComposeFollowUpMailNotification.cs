/*
 * Carries a follow-up compose request (compose type, message id and accounts) to the compose
 * window action, which stores the service's outcome in Result before calling back.
 */
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Organizer.Storage.Entities;

namespace OfficeSuite.Mail.Wpf.Core
{
	public class ComposeFollowUpMailNotification : OpenComposeEmailWindowNotification
	{
		public bool Result { get; set; }
		public MailComposeType MailComposeType { get; set; }
		public int MessageId { get; set; }
		public IMailAccount MailAccount { get; set; }
		public Account SourceAccount { get; set; }
	}
}
