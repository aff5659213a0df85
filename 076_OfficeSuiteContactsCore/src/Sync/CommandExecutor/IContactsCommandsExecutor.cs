/*
 * Extends ICommandsExecutor with two async sync directions, client to server and server to client,
 * each taking an execution priority and an optional cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Contacts.Core.Sync.CommandExecutor
{
    public interface IContactsCommandsExecutor : ICommandsExecutor
    {
        Task SyncClientToServerAsync(ExecutionPriority executionPriority, CancellationToken cancellationToken = default);

        Task SyncServerToClientAsync(ExecutionPriority executionPriority, CancellationToken cancellationToken = default);
    }
}
