/*
 * Creates a MailKit protocol logger identified by a name and an email address.
 */
using MailKit;
using MailKit.Net.Imap;
using MailKit.Net.Pop3;
using MailKit.Net.Smtp;

namespace OfficeSuite.Mail.AutoConfiguration;

public interface IProtocolLoggerFactory
{
	IProtocolLogger Create(string name, string emailAddress);
}
