using GalreRex.Mail.Common.Enums;

namespace GalreRex.Mail.Common.DataTransfer;

internal class IncomingConnectionSettings
{
	public string IncomingServerAddress { get; set; }
	public int IncomingServerPort { get; set; }
	public MailSecureSocketOptions IncomingSecureConnection { get; set; }
}
