/*
 * Abstract base for SMTP commands, keeping the outbound connection for subclasses and passing it
 * to MailCommand.
 */
using OfficeSuite.Mail.Core.Interfaces;

namespace OfficeSuite.Mail.Core.Smtp.Commands
{
	public abstract class SmtpCommand : Mail.Core.Commands.MailCommand
	{
		protected readonly IOutboundConnection outboundConnection;

		public SmtpCommand(IOutboundConnection outboundConnection) : base(outboundConnection)
		{
			this.outboundConnection = outboundConnection;
		}
	}
}
