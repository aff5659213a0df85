using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Core.Imap.Commands
{
    /// <summary>
    /// Renames the operation's folder at the server, or moves it under its destination folder, or both.
    /// </summary>
    public class RenameOrMoveFolderCommand : IDependentCommand
    {
        public RenameOrMoveFolderCommand(MailOperation mailOperation)
        {
            MailOperation = mailOperation;
        }

        public MailOperation MailOperation { get; }
    }
}
