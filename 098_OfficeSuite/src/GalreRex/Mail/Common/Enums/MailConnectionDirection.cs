/*
 * Distinguishes incoming from outgoing mail connections; Incoming is the default (0) value.
 */
namespace OfficeSuite.Mail.Common.Enums
{
	public enum MailConnectionDirection
	{
		Incoming,
		Outgoing
	}
}
