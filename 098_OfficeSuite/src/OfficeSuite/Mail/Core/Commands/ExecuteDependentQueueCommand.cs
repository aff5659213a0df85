using OfficeSuite.Organizer.Core.Sync.Commands;

namespace OfficeSuite.Mail.Core.Commands
{
    /// <summary>
    /// Runs the account's queued folder and message operations (create, rename, delete, move, copy) on the server.
    /// </summary>
    public class ExecuteDependentQueueCommand : ICommand
    {
    }
}
