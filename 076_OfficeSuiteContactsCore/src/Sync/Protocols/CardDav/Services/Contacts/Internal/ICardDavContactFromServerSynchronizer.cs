/*
 * Synchronizes one existing contact from the server and reports a SyncOperationState. Two flags
 * choose whether to persist only if the local copy is unchanged and whether to clear the new flag.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Core.Sync.Enums;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Contacts.Core.Sync.Protocols.CardDav.Services.Contacts.Internal;

internal interface ICardDavContactFromServerSynchronizer
{
    Task<SyncOperationState> Synchronize(Contact originalContact,
                                         CancellationToken shutdownToken,
                                         bool persistOnlyIfUnchanged,
                                         bool removeNewFlag);
}
