/*
 * Pushes a locally created calendar folder to a CalDAV server and then makes the local record
 * match the outcome. Synchronize loads the folder by id and passes it to CreateCalendar. When the
 * folder is flagged New and its parent has a RemoteId, CreateCalendar sends a create-calendar
 * request under the parent's remote path. On success it reads the new collection back with a
 * child-calendar request and copies its properties onto the folder. After any create attempt that
 * does not throw, it checks that the scheduling default calendar still points at the stored
 * default folder. The exception type decides whether the local folder is deleted, or its New flag
 * is kept or cleared.
 */
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Folders;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.DataServices;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Extensions;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Dav.Communication.MkCalendar;
using OfficeSuite.Protocols.Http.Dav.Communication.PropFind;
using OfficeSuite.Protocols.Http.Dav.Communication.PropPatch;
using OfficeSuite.Protocols.Http.Dav.Domain;
using OfficeSuite.Protocols.Http.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.Services.Folders
{
    /// <summary>
    /// Holds no state beyond its injected collaborators, so each call works only on the folder rows
    /// it loads from the database context.
    /// </summary>
    internal class CalDavNewFolderSynchronizer : INewFolderSynchronizer
    {
        private readonly IHttpRequestExecutor requestExecutor;
        private readonly ICalendarAccountDbContext dbContext;
        private readonly ILogger logger;
        private readonly ICalendarAddressService addressService;

        public CalDavNewFolderSynchronizer(IHttpRequestExecutor requestExecutor, ICalendarAccountDbContext dbContext, ILogger logger, ICalendarAddressService addressService)
        {
            this.requestExecutor = requestExecutor;
            this.dbContext = dbContext;
            this.logger = logger;
            this.addressService = addressService;
        }

        /// <summary>
        /// A missing folder id is only logged as a warning, and the call then completes without
        /// throwing, so the caller cannot tell it apart from success.
        /// </summary>
        public async Task Synchronize(ulong folderId, CancellationToken cancellationToken)
        {
            var newFolder = dbContext.Folders.Find(folderId);

            if (newFolder != null)
            {
                await CreateCalendar(newFolder, cancellationToken);
            }
            else
            {
                logger.LogWarn($"{nameof(CalDavNewFolderSynchronizer)}: Folder with Id {folderId} doesn't exist.");
            }
        }

        /// <summary>
        /// Always returns false. Does nothing when the folder is no longer flagged New (it is on the server);
        /// only logs when the parent is missing or has no RemoteId.
        /// </summary>
        private async Task<bool> CreateCalendar(Folder calendarFolder, CancellationToken cancellationToken)
        {
            // The parent is looked up before the New check because its RemoteId becomes the base
            // path of the new calendar.
            Folder? parentFolder = dbContext.Folders.Find((ulong)calendarFolder.ParentFolderId);

            if (calendarFolder != null && calendarFolder.FolderFlags.HasFlag(FolderFlags.New))
            {
                if (parentFolder != null && parentFolder.RemoteId is not null)
                {
                    // Only a cancel, an interrupted connection, a failed result or an unexpected
                    // error before the server creates the calendar sets this false; success and a
                    // forbidden reply clear NeedSendToServer in the finally block.
                    var clearSendFlag = true;
                    var calendarCreated = false;
                    // A fresh GUID names the collection on every call, so an attempt made after a
                    // failure targets a different URI from the earlier one.
                    var newCalendarId = Guid.NewGuid().ToString();
                    // For a parent RemoteId such as /calendars/user and a GUID g, UrlCombine
                    // yields a child path under the parent, which the address service then turns
                    // into an absolute resource URI.
                    var newCalendarPath = parentFolder.RemoteId.UrlCombine(newCalendarId);
                    Uri newCalendarUri = addressService.BuildResourceUri(newCalendarPath);

                    try
                    {
                        // The request carries the folder's local name and its optional color, and
                        // a null color is passed through as is.
                        var result = await ExecuteCreateCalendarRequest(newCalendarUri, calendarFolder.Name, calendarFolder.Color, cancellationToken);

                        if (result.Succeeded)
                        {
                            // RemoteId is set only when the server reports success; a failed
                            // result leaves it unset and keeps the send flag.
                            calendarFolder.RemoteId = newCalendarUri.AbsolutePath;
                            // The RemoteId set above is the URI's AbsolutePath, a server-relative
                            // path rather than a full URI. The calendarCreated flag marks that the
                            // server now holds the collection, so a later exception in the refresh
                            // no longer deletes the local folder.
                            calendarCreated = true;
                            // Only the first entry of the child-calendar reply is used.
                            await UpdateCalendarWithServerData(calendarFolder, newCalendarUri, cancellationToken);
                        }
                        else
                        {
                            clearSendFlag = false;
                        }

                        // Runs after both a successful and a failed result, and never throws back
                        // here because the helper swallows its own errors.
                        await TryEnsureDefaultFolderDidntChange(parentFolder.UserPrincipal, cancellationToken);

                        return false;
                    }
                    catch (OperationCanceledException)
                    {
                        clearSendFlag = false;
                        throw;
                    }
                    catch (RequestForbiddenException)
                    {
                        // A forbidden reply removes the local folder and its subfolders. Any error
                        // from that delete is swallowed so that the forbidden exception is what
                        // propagates.
                        try
                        {
                            dbContext.Folders.DeleteFolderAndAllSubfoldersResursive(calendarFolder);
                        }
                        catch (Exception)
                        {
                            // Do Nothing
                        }
                        throw;
                    }
                    catch (ConnectionInterruptedException)
                    {
                        clearSendFlag = false;
                        throw;
                    }
                    catch(Exception)
                    {
                        // Any other error before the server creates the calendar rolls back the
                        // local folder; clearing the flag would be pointless after the delete.
                        if (!calendarCreated)
                        {
                            clearSendFlag = false;
                            dbContext.Folders.DeleteFolderAndAllSubfoldersResursive(calendarFolder);
                        }
                        throw;
                    }
                    finally
                    {
                        // Runs on every exit from the try, including rethrows, so the flag change
                        // and the Update reach the context even when an exception propagates.
                        if (clearSendFlag)
                        {
                            calendarFolder.ClearFolderFlags(FolderFlags.New);
                            dbContext.Folders.Update(calendarFolder);
                        }
                    }
                }
                else
                {
                    // Reached when the parent row is missing or has no RemoteId; nothing is sent
                    // and the folder keeps its New flag.
                    logger.LogWarn($"CalDavCreateCalendarCommand: Folder with Id {calendarFolder?.ParentFolderId} doesn't exist in our cache.");
                }
            }

            return false;
        }

        /// <summary>
        /// Builds the create request and returns the executor's result without inspecting it; the
        /// caller decides based on Succeeded.
        /// </summary>
        private async Task<CreateCalendarResult> ExecuteCreateCalendarRequest(Uri uri, string name, string? color, CancellationToken cancellationToken)
        {
            var request = new CreateCalendarRequest(uri, name, color);

            var result = await requestExecutor.ExecuteAsync(request, cancellationToken);

            return result;
        }

        private async Task UpdateCalendarWithServerData(Folder calendarFolder, Uri uri, CancellationToken cancellationToken)
        {
            // A null reply or an empty list leaves the folder's local values unchanged.
            var childCalendar = (await requestExecutor.ExecuteAsync(new ChildCalendarsRequest(uri), cancellationToken))?.FirstOrDefault();

            if (childCalendar != null)
            {
                var folderEntity = childCalendar.ToFolderEntity();
                // UpdateFrom merges the server's view onto the tracked folder. The Update in the
                // finally block, which follows because the send flag is still set, then persists
                // the merged values.
                calendarFolder.UpdateFrom(folderEntity);
            }
        }

        /// <summary>
        /// Reads the default calendar URLs that the user's inbox reports. If the stored default
        /// folder's RemoteId is not among them, it writes that RemoteId back with a property patch.
        /// </summary>
        private async Task TryEnsureDefaultFolderDidntChange(string userPrincipal, CancellationToken cancellationToken)
        {
            try
            {
                var inboxFolder = dbContext.Folders.FindInboxByUserPrincipal(userPrincipal);
                var defaultCalendar = dbContext.Folders.FindDefaultFolderByUserPrincipal(userPrincipal);

                if(inboxFolder != null && defaultCalendar != null)
                {
                    var inboxUri = addressService.BuildResourceUri(inboxFolder.RemoteId);

                    var defaultTaskFolders = await requestExecutor.ExecuteAsync(new DefaultCalendarRequest(inboxUri), cancellationToken);
                    // A null reply makes the comparison null rather than false, so no patch is
                    // sent. Only a non-null list lacking the stored RemoteId triggers one, and
                    // that includes an empty list.
                    if (defaultTaskFolders?.Any(x => x == defaultCalendar.RemoteId) == false)
                    {
                        // The patch sets only the CalDAV schedule-default-calendar-URL property on
                        // the inbox.
                        var properties = new Dictionary<System.Xml.Linq.XName, string>()
                        {
                            [Protocol.CalDav.ScheduleDefaultCalendarUrl] = defaultCalendar.RemoteId
                        };

                        await requestExecutor.ExecuteAsync(new UpdateEntityRequest(inboxUri, properties), cancellationToken);
                    }
                }
            }
            catch(Exception)
            {
                // Every failure here, cancellation included, is swallowed and logged at info
                // level, so this check never fails the folder creation.
                logger.LogInfo("Failed to ensure the default folder remains the same after folder creation.");
            }
        }
    }
}
