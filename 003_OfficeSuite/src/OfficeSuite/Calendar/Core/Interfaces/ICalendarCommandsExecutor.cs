/*
 * Extends the command executor with both sync directions at a given priority, migration of local
 * folders to the server, and a free/busy lookup.
 */
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Calendar.Core.Data;

namespace OfficeSuite.Calendar.Core.Interfaces;

public interface ICalendarCommandsExecutor : ICommandsExecutor
{
    Task SyncClientToServerAsync(ExecutionPriority executionPriority, CancellationToken cancellationToken = default);
    Task SyncServerToClientAsync(ExecutionPriority executionPriority, CancellationToken cancellationToken = default);
    Task ExecuteMigrateLocalFoldersToServerAsync(CancellationToken cancellationToken = default);
    /// <summary>
    /// Start and end are in UTC. Unlike the other methods, the token here has no default.
    /// </summary>
    Task<IEnumerable<FreeBusy>> FetchFreeBusy(string organizer, string[] attendees, DateTime startUtc, DateTime endUtc, CancellationToken token);
}
