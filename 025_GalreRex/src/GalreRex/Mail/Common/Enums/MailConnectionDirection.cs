/*
 * Tells whether a mail connection is the incoming one or the outgoing one.
 */
namespace OfficeSuite.Mail.Common.Enums;

public enum MailConnectionDirection
{
	Incoming = 0,
	Outgoing = 1
}
