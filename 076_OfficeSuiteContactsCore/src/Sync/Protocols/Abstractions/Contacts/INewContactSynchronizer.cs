/*
 * Synchronizes a newly created contact together with its folder; the call is asynchronous and can
 * be cancelled.
 */
using OfficeSuite.Contacts.Storage.Entities;

using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Contacts;

public interface INewContactSynchronizer
{ 
    Task Synchronize(Contact contact, Folder folder, CancellationToken cancellationToken);
}
