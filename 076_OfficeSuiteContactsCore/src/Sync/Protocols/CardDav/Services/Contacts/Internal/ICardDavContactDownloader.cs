/*
 * Returns ContactData, a type from the DAV report namespace, for an existing contact; a shutdown
 * token cancels the download.
 */
using OfficeSuite.Contacts.Storage.Entities;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Protocols.Http.Dav.Communication.Report;

namespace OfficeSuite.Contacts.Core.Sync.Protocols.CardDav.Services.Contacts.Internal;

internal interface ICardDavContactDownloader
{
    Task<ContactData> Download(Contact originalContact, CancellationToken shutdownToken);
}
