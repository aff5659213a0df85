using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Mail.Core.Interfaces;

namespace OfficeSuite.Mail.Core.Pop3.Commands
{
    /// <summary>
    /// A command on the account's POP3 connection.
    /// </summary>
    public abstract class Pop3Command : MailCommand
    {
        protected Pop3Command(IInboundConnection connection)
            : base(connection)
        {
        }
    }
}
