/*
 * Holds a shared separator, a semicolon then a space, for mailbox address lists.
 */
namespace OfficeSuite.Mail.Common.Constants;

public static class StringConstants
{
	public static readonly string MailboxAddressSeparator = "; ";
}
