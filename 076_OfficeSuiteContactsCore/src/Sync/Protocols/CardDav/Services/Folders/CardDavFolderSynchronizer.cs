/*
 * Wraps the base folder synchronization so that only some failures reach the caller. If the base
 * sync fails with a forbidden response, a connection test is run. If the test is also forbidden,
 * the original exception is rethrown as an authentication failure. If the test succeeds, the error
 * is only logged and the folder is treated as refused by the server. Cancellation and interrupted
 * connections propagate, and every other exception is logged and swallowed.
 */
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Core.Sync.Data;
using OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Folders;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Contacts.Core.Sync.Services.Folders;
using OfficeSuite.Framework;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Exceptions;
using OfficeSuite.Protocols.Http.Dav.Communication.PropFind;

namespace OfficeSuite.Contacts.Core.Sync.Protocols.CardDav.Services.Folders
{
    #nullable enable
    internal class CardDavFolderSynchronizer : FolderSynchronizer
    {
        private readonly ILogger logger;
        private readonly IStatelessConnectionTester connectionTester;
        private readonly IContactsAccountDbContext dbContext;

        public CardDavFolderSynchronizer(INewFolderSynchronizer newFolderSynchronizer, IUpdatedFolderSynchronizer updatedFolderSynchronizer, IRemovedFolderSynchronizer removedFolderSynchronizer, ILogger logger, IStatelessConnectionTester connectionTester, IContactsAccountDbContext dbContext) : base(newFolderSynchronizer, updatedFolderSynchronizer, removedFolderSynchronizer)
        {
            this.logger = logger;
            this.connectionTester = connectionTester;
            this.dbContext = dbContext;
        }

        public override async Task Synchronize(ulong folderId, FolderFlags folderFlags, CancellationToken cancellationToken)
        {
            // The folder is looked up only so log lines can show its RemoteId. It may be null,
            // which is why each log uses folder?.RemoteId. AsEnumerable pulls all folders and
            // filters them in memory.
            var folder = dbContext.Folders.AsEnumerable().FirstOrDefault(f => f.Id == folderId);
            // Holds the forbidden exception from the base sync, so the inner handler can rethrow
            // that exception instead of the one from the connection test.
            object? exception = null;
            try
            {
                // The base class does the actual synchronization. This override only decides which
                // of its exceptions escape.
                await base.Synchronize(folderId, folderFlags, cancellationToken);
            }
            catch (RequestForbiddenException e)
            {
                exception = e;
                try
                {
                    logger.LogInfo($"{nameof(CardDavFolderSynchronizer)}: RequestForbiddenException caught for folderId: {folderId} with Remote ID {folder?.RemoteId}. \n. With FolderFlags: {folderFlags}. Testing if the server does not allow folder create.");
                    // A probe separate from the folder request. Success means the credentials work
                    // and the forbidden response was specific to the folder operation.
                    await connectionTester.ConnectAsync(cancellationToken);
                    logger.LogInfo($"{nameof(CardDavFolderSynchronizer)}: Server connection is OK. FolderId {folderId} with Remote ID {folder?.RemoteId}.");
                }
                catch (RequestForbiddenException)
                {
                    logger.LogInfo($"{nameof(CardDavFolderSynchronizer)} failed to authenticate. Rethrowing {nameof(RequestForbiddenException)} to spooler during synchronization of FolderId {folderId} with Remote ID {folder?.RemoteId}.");
                    if (exception is Exception ex)
                    {
                        // Rethrows the original base-sync exception with its original stack trace
                        // kept, rather than the tester's exception.
                        ExceptionDispatchInfo.Capture(ex).Throw();
                    }

                    throw (Exception)exception!;
                }
                catch (Exception ex) when (ex is not OperationCanceledException and not ConnectionInterruptedException)
                {
                    // Recovery failures other than cancellation or interruption are logged and
                    // swallowed, so the method returns normally. Cancellation or interruption
                    // raised by the tester is not caught by the outer clauses and propagates.
                    logger.LogError($"{nameof(CardDavFolderSynchronizer)} failed with {nameof(RequestForbiddenException)}, however fault recovery failed too for folderId {folderId} with FolderFlags {folderFlags} with the following exception:", ex);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation from the base sync must reach the caller and is not logged as a
                // failure.
                throw;
            }
            catch (ConnectionInterruptedException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Any remaining failure is logged and swallowed, so the caller sees the folder
                // sync as finished.
                logger.LogError($"{nameof(CardDavFolderSynchronizer)}: Failed to synchronize folderId {folderId} with folder flags {folderFlags}. Due to the following exception:", ex);
            }
        }
    }
}
