/*
 * Wraps the shared folder synchronization with CalDAV-specific error handling. The base
 * FolderSynchronizer does the work through the new, updated and removed folder synchronizers, and
 * this subclass only handles what that call throws. A forbidden response sets off a stateless
 * connection test. If the test passes, the refusal is logged and dropped; if the test is also
 * forbidden, the original exception is rethrown. Cancellation and interrupted connections
 * propagate, and other failures are logged and not rethrown.
 */
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Folders;
using OfficeSuite.Calendar.Core.Sync.Services.Folders;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Protocols.Http.Exceptions;
using System.Runtime.ExceptionServices;

namespace OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.Services.Folders
{
    internal class CalDavFolderSynchronizer(
        INewFolderSynchronizer newFolderSynchronizer,
        IUpdatedFolderSynchronizer updatedFolderSynchronizer,
        IRemovedFolderSynchronizer removedFolderSynchronizer,
        ILogger logger,
        IStatelessConnectionTester connectionTester,
        ICalendarAccountDbContext dbContext) : FolderSynchronizer(newFolderSynchronizer, updatedFolderSynchronizer, removedFolderSynchronizer)
    {
        private readonly ILogger logger = logger;
        private readonly IStatelessConnectionTester connectionTester = connectionTester;
        private readonly ICalendarAccountDbContext dbContext = dbContext;

        public override async Task Synchronize(ulong folderId, FolderFlags folderFlags, CancellationToken cancellationToken)
        {
            // Looked up before the sync so the log lines can name the remote ID. The result is
            // null if no folder has this ID, and the logging code tolerates that.
            Folder? folder = dbContext.Folders.AsEnumerable().FirstOrDefault(f => f.Id == folderId);
            try
            {
                // Everything thrown here goes through the catch chain below. The forbidden catch
                // comes first, so it takes precedence over the general Exception catch.
                await base.Synchronize(folderId, folderFlags, cancellationToken);
            }
            catch (RequestForbiddenException forbidEx)
            {
                try
                {
                    logger.LogInfo(
                        $"{nameof(CalDavFolderSynchronizer)}: RequestForbiddenException caught for folderId: {folderId} with Remote ID {folder?.RemoteId}. \n. With FolderFlags: {folderFlags}. Testing if the server does not allow folder create.");
                    // If this test completes, the forbidden response is treated as specific to the
                    // folder operation. The method then returns normally, and forbidEx is
                    // discarded.
                    await connectionTester.ConnectAsync(cancellationToken);
                    logger.LogInfo(
                        $"{nameof(CalDavFolderSynchronizer)}: Server connection is OK. FolderId {folderId} with Remote ID {folder?.RemoteId}.");
                }
                catch (RequestForbiddenException)
                {
                    logger.LogInfo(
                        $"{nameof(CalDavFolderSynchronizer)} failed to authenticate. Rethrowing {nameof(RequestForbiddenException)} to spooler during synchronization of FolderId {folderId} with Remote ID {folder?.RemoteId}.");
                    // This rethrows forbidEx, not the test's exception, and keeps its original
                    // stack trace. A bare throw here would rethrow the test's exception instead.
                    ExceptionDispatchInfo.Capture(forbidEx).Throw();
                }
                catch (OperationCanceledException)
                {
                    // Cancellation during the test escapes unchanged rather than being logged as a
                    // recovery failure by the general catch below.
                    throw;
                }
                catch (ConnectionInterruptedException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    // Any other failure of the test is logged and swallowed, so the method returns
                    // normally without forbidEx.
                    logger.LogError(
                        $"{nameof(CalDavFolderSynchronizer)} failed with {nameof(RequestForbiddenException)}, however fault recovery failed too for folderId {folderId} with FolderFlags {folderFlags} with the following exception:",
                        e);
                }
            }
            catch (OperationCanceledException)
            {
                // These rethrows must come before catch (Exception); otherwise that catch would
                // swallow cancellation and interrupted connections.
                throw;
            }
            catch (ConnectionInterruptedException)
            {
                throw;
            }
            catch (Exception e)
            {
                // The method finishes without throwing here, so the caller cannot tell this case
                // from a successful sync.
                logger.LogError(
                    $"{nameof(CalDavFolderSynchronizer)}: Failed to synchronize folderId {folderId} with folder flags {folderFlags}. Due to the following exception:",
                    e);
            }
        }
    }
}
