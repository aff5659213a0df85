/*
 * Synchronizes an updated contact from the contact alone, asynchronously and with a cancellation
 * token.
 */
using System.Threading;
using System.Threading.Tasks;

using OfficeSuite.Contacts.Storage.Entities;

namespace OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Contacts;

public interface IUpdatedContactSynchronizer
{
    Task Synchronize(Contact contact, CancellationToken cancellationToken);
}
