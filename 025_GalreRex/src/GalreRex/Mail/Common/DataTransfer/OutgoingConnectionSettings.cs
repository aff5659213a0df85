/*
 * Groups the outgoing server address, port and socket security option into one internal settings
 * object.
 */
using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.Common.DataTransfer;

internal class OutgoingConnectionSettings
{
	public string OutgoingServerAddress { get; set; }
	public int OutgoingServerPort { get; set; }
	public MailSecureSocketOptions OutgoingSecureConnection { get; set; }
}
