using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Core.Imap.Commands
{
    /// <summary>
    /// Moves the operation's messages from its source folder to its destination folder at the server.
    /// </summary>
    public class MoveMessageCommand : IDependentCommand
    {
        public MoveMessageCommand(MailOperation mailOperation)
        {
            MailOperation = mailOperation;
        }

        public MailOperation MailOperation { get; }
    }
}
