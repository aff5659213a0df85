/*
 * Numbers the address roles in a message summary, from From at 1 to ReplyTo at 6.
 */
namespace OfficeSuite.Mail.Common.Enums;

public enum MailMessageSummaryAddressTypes
{
	From = 1,
	Sender = 2,
	To = 3,
	Cc = 4,
	Bcc = 5,
	ReplyTo = 6
}
