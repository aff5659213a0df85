/*
 * Synchronizes a removed contact; unlike the new-contact variant it takes no folder, only the
 * contact and a token.
 */
using OfficeSuite.Contacts.Storage.Entities;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Contacts;

public interface IRemovedContactSynchronizer
{
    Task Synchronize(Contact contact, CancellationToken cancellationToken);
}
