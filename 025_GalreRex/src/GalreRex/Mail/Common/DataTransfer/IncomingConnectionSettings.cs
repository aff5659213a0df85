/*
 * Groups the incoming server address, port and socket security option into one internal settings
 * object.
 */
using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.Common.DataTransfer;

internal class IncomingConnectionSettings
{
	public string IncomingServerAddress { get; set; }
	public int IncomingServerPort { get; set; }
	public MailSecureSocketOptions IncomingSecureConnection { get; set; }
}
