/*
 * Adds both sync directions, client to server and server to client, at a chosen execution
 * priority, to the general commands service.
 */
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Calendar.Core.ServiceInterfaces;

public interface ICalendarCommandsService : ICommandsService
{
    Task SyncClientToServerAsync(ExecutionPriority executionPriority, CancellationToken cancellationToken = default);
    Task SyncServerToClientAsync(ExecutionPriority executionPriority, CancellationToken cancellationToken = default);
}
