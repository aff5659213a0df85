using System.Linq;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Core.Sync.Services.ServerToClient;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Framework;
using ILogger = OfficeSuite.Framework.ILogger;
using OfficeSuite.Organizer.Core.Sync.Interfaces;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Dav.Communication.Report;

namespace OfficeSuite.Contacts.Core.Sync.Protocols.CardDav.Services.Contacts.Internal;

/// <summary>
/// Several injected dependencies are only held here and never used by Download.
/// </summary>
internal class CardDavContactDownloader(
    IObserver<ContactsSynchronizationCompletedEventArgs> contactsSynchronizationCompletedObserver,
    ISynchronizationOperationExecutor operationExecutor,
    IVCardToContactFactory vCardToContactFactory,
    IContactsAddressService addressService,
    IServerContactsDataService contactsDataService,
    IHttpRequestExecutor requestExecutor,
    ILogger logger) : ICardDavContactDownloader
{
    /// <summary>
    /// Retrieves contact data from the server for a given contact by its remote ID. Retries if the
    /// server does not return any data, because the sync endpoint might not provide information
    /// for a newly saved contact immediately after it is created.
    /// </summary>
    /// <param name="originalContact">The contact whose data to retrieve.</param>
    /// <param name="shutdownToken">A token to signal the shutdown of the application.</param>
    /// <returns>
    /// The contact data retrieved from the server, or <see langword="null"/> if the server
    /// returns no data or if the maximum number of retries is reached.
    /// </returns>
    public async Task<ContactData?> Download(Contact originalContact, CancellationToken shutdownToken)
    {
        ContactData? contactData = null;

        var resourceUri = addressService.BuildResourceUri(originalContact.RemoteId);
        var fullPathWithFileName = resourceUri.AbsoluteUri;
        var fileName = resourceUri.Segments.Last();
        // Strips the last segment to get the folder address; e.g. ".../book/abc.vcf" minus
        // "abc.vcf" gives ".../book/". Segments are escaped like AbsoluteUri, so the lengths
        // match.
        var fullPath = fullPathWithFileName[..^fileName.Length];

        const int maxRetries = 5;

        // The request and its single href are built once and reused unchanged for every attempt.
        var contactDataRequest = new ContactDataRequest(
            baseUri: new Uri(fullPath),
            eventUris: [ originalContact.RemoteId ]);

        // Attempts are spaced by a growing delay; the shutdown token reaches the request and the
        // delay.
        for (var i = 1; i <= maxRetries; i++)
        {
            logger.LogInfo($"ContactCommandHandler.RetryGetContactData: Attempt {i}/{maxRetries}: Syncing contact {originalContact.RemoteId} with DisplayName \"{originalContact.DisplayName}\" from server");

            var response = await requestExecutor.ExecuteAsync(
                contactDataRequest,
                shutdownToken);

            // An entry counts only if it is non-null and carries address data; an empty response
            // leaves contactData null and triggers another attempt.
            contactData = response.FirstOrDefault(d => d?.AddressData != null);

            // The attempt check stops the loop after the fifth request without logging a retry
            // warning that would never happen.
            if (i == maxRetries || contactData != null)
            {
                break;
            }

            logger.LogWarn("Contacts server did not return any data. Retrying...");

            await Task.Delay(TimeSpan.FromSeconds(i), shutdownToken);
        }

        return contactData;
    }
}
