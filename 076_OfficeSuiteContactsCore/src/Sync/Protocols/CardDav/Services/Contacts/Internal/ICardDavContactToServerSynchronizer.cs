/*
 * Sends one contact to the server for the given operation type and returns a result object for the
 * outcome; a shutdown token cancels the call.
 */
using System.Threading;
using System.Threading.Tasks;

using OfficeSuite.Contacts.Core.Sync.Data;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Core.Sync.Enums;

namespace OfficeSuite.Contacts.Core.Sync.Protocols.CardDav.Services.Contacts.Internal;

internal interface ICardDavContactToServerSynchronizer
{
    Task<SyncContactToServerResult> Synchronize(Contact contact, CancellationToken shutdownToken, SyncToServerOperationType operationType);
}
