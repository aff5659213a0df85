using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Core.Imap.Commands
{
    /// <summary>
    /// Copies the operation's messages from its source folder to its destination folder at the server.
    /// </summary>
    public class CopyMessageCommand : IDependentCommand
    {
        public CopyMessageCommand(MailOperation mailOperation)
        {
            MailOperation = mailOperation;
        }

        public MailOperation MailOperation { get; }
    }
}
