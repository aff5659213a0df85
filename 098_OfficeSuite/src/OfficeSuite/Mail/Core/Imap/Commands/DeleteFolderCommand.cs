using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Core.Imap.Commands
{
    /// <summary>
    /// Deletes the operation's folder at the server.
    /// </summary>
    public class DeleteFolderCommand : IDependentCommand
    {
        public DeleteFolderCommand(MailOperation mailOperation)
        {
            MailOperation = mailOperation;
        }

        public MailOperation MailOperation { get; }
    }
}
