/*
 * Pushes a local folder rename to the CardDAV server. Synchronize loads the folder and calls
 * UpdateCalendar, logging and swallowing every error except cancellation and interrupted
 * connections. UpdateCalendar takes property/value pairs from GetPropertiesForUpdate and sends one
 * update request per pair to the folder's resource Uri. A local flag decides whether the finally
 * block clears Modified. Only cancellation and interrupted connections keep Modified set, so those
 * updates run again.
 */
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Folders;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Framework;
using Entities = OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Dav.Communication.PropPatch;
using OfficeSuite.Protocols.Http.Dav.Domain;
using OfficeSuite.Protocols.Http.Exceptions;
using OfficeSuite.Storage.Enums;
using System.Xml.Linq;

namespace OfficeSuite.Contacts.Core.Sync.Protocols.CardDav.Services.Folders;

internal class CardDavUpdatedFolderSynchronizer : IUpdatedFolderSynchronizer
{
    private readonly IHttpRequestExecutor requestExecutor;
    private readonly IContactsAccountDbContext dbContext;
    private readonly ILogger logger;
    private readonly IContactsAddressService addressService;

    public CardDavUpdatedFolderSynchronizer(
        IHttpRequestExecutor requestExecutor,
        IContactsAccountDbContext dbContext,
        ILogger logger,
        IContactsAddressService addressService)
    {
        this.requestExecutor = requestExecutor;
        this.dbContext = dbContext;
        this.logger = logger;
        this.addressService = addressService;
    }

    public async Task Synchronize(ulong folderId, CancellationToken cancellationToken)
    {
        // This try also catches the forbidden exception that UpdateCalendar rethrows, so a
        // forbidden update ends up logged rather than reaching the caller.
        try
        {
            var folder = dbContext.Folders.Find(folderId);
            if (folder != null)
            {
                await UpdateCalendar(folder, cancellationToken);
            }
            else
            {
                logger.LogWarn($"{nameof(CardDavUpdatedFolderSynchronizer)}: Folder with Id {folderId} doesn't exist in our cache.");
            }
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (ConnectionInterruptedException)
        {
            throw;
        }
        catch (Exception e)
        {
            logger.LogError(e);
        }
    }

    private async Task UpdateCalendar(Entities.Folder folder, CancellationToken cancellationToken)
    {
        // The flag starts true, and only the cancellation and interrupted-connection handlers set
        // it to false.
        var clearFolderFlags = true;
        try
        {
            // Folders pending a delete or a create are skipped, and the finally block still clears
            // Modified for them.
            if (folder.FolderFlags.HasFlag(FolderFlags.Deleted) ||
                folder.FolderFlags.HasFlag(FolderFlags.New))
            {
                // those operations do their own syncs at the will they use for the requests
                return;
            }

            // Each dictionary entry gets its own request. The single display-name entry therefore
            // produces exactly one PROPPATCH.
            var properties = GetPropertiesForUpdate(folder);
            foreach (var property in properties)
            {
                var updateProperties = new Dictionary<XName, string>() { { property.Key, property.Value } };
                // The Uri is rebuilt from RemoteId on every pass, but it is the same value for
                // every property.
                var entityUri = addressService.BuildResourceUri(folder.RemoteId);
                var propertyUpdateResult = await requestExecutor.ExecuteAsync(
                    new UpdateEntityRequest(entityUri, updateProperties),
                    cancellationToken);
            }
        }
        catch (OperationCanceledException)
        {
            clearFolderFlags = false;
            throw;
        }
        catch (RequestForbiddenException)
        {
            // A forbidden update propagates and clearFolderFlags stays true, so Modified is
            // cleared and the change is not retried.
            throw;
        }
        catch (ConnectionInterruptedException)
        {
            clearFolderFlags = false;
            throw;
        }
        catch (Exception)
        {
            // Other failures mark the folder ErrorSyncing for a later retry while still clearing
            // Modified.
            clearFolderFlags = true;
            // Update failed - try again later
            if (folder != null)
            {
                // The row is saved here with ErrorSyncing, and the finally block saves it again
                // after clearing Modified.
                folder.SyncStatus = SyncStatus.ErrorSyncing;
                dbContext.Folders.Update([folder]);
            }
        }
        finally
        {
            // Cancellation and interrupted connections skip this, keeping Modified set so the
            // update runs again.
            if (clearFolderFlags)
            {
                folder.ClearFolderFlags(OfficeSuite.Organizer.Common.Enums.FolderFlags.Modified);
                dbContext.Folders.Update([folder]);
            }
        }
    }

    /// <summary>
    /// Maps the DAV display-name property to the folder's Name. Each entry added here adds one
    /// request to UpdateCalendar's loop.
    /// </summary>
    private IDictionary<XName, string> GetPropertiesForUpdate(Entities.Folder folder)
    {
        var updateProperties = new Dictionary<XName, string>()
        {
            { Protocol.Dav.DisplayName, folder.Name },
        };

        return updateProperties;
    }
}
