using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Mail.Core.Interfaces;

namespace OfficeSuite.Mail.Core.Imap.Commands
{
    /// <summary>
    /// A command on the account's IMAP connection.
    /// </summary>
    public abstract class ImapCommand : MailCommand
    {
        protected ImapCommand(IInboundConnection connection)
            : base(connection)
        {
        }
    }
}
