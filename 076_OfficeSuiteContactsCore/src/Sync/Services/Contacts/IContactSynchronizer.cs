/*
 * Synchronizes one contact, given by component id, in a folder according to a sync flag, with
 * separate tokens for a graceful stop and for a hard shutdown.
 */
using System.Threading;
using System.Threading.Tasks;

using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Contacts.Core.Sync.Services.Contacts;

public interface IContactSynchronizer
{
    Task Synchronize(string contactComponentId,
                    ulong folderId,
                    SyncFlag syncFlag,
                    CancellationToken gracefulCancellationToken,
                    CancellationToken shutdownCancellationToken);
}
