using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Core.Imap.Commands
{
    /// <summary>
    /// Creates the operation's new folder at the server, under its destination folder.
    /// </summary>
    public class CreateFolderCommand : IDependentCommand
    {
        public CreateFolderCommand(MailOperation mailOperation)
        {
            MailOperation = mailOperation;
        }

        public MailOperation MailOperation { get; }
    }
}
