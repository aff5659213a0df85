/*
 * Adds two sync directions to the shared command executor, client to server and server to client;
 * each runs at a given priority and can be cancelled.
 */
using System.Threading;
using System.Threading.Tasks;

using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Contacts.Core.Interfaces;

public interface IContactsCommandsExecutor : ICommandsExecutor
{
    Task SyncClientToServerAsync(ExecutionPriority executionPriority, CancellationToken cancellationToken = default);

    Task SyncServerToClientAsync(ExecutionPriority executionPriority, CancellationToken cancellationToken = default);
}
