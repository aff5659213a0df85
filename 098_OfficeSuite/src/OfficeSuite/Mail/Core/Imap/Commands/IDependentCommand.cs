using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Core.Sync.Commands;

namespace OfficeSuite.Mail.Core.Imap.Commands
{
    /// <summary>
    /// A command that carries out one queued mail operation (a folder or message change made locally) at the server.
    /// </summary>
    public interface IDependentCommand : ICommand
    {
        MailOperation MailOperation { get; }
    }
}
