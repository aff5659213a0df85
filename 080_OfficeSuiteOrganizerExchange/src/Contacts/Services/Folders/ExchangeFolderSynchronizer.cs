/*
 * Wraps the shared folder synchronization with Exchange-specific error handling. The constructor
 * passes the new, updated and removed folder synchronizers to the base class, and Synchronize
 * delegates to the base implementation. Exceptions for which IsSpoolerHandledException is true are
 * rethrown to the caller. Any other failure is logged with the folder id and flags, reported to
 * telemetry and then swallowed, so the call completes normally.
 */
using QuareFen.Telemetry;
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Folders;
using OfficeSuite.Contacts.Core.Sync.Services.Folders;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Exchange.Extensions;
using OfficeSuite.Organizer.Exchange.Helpers;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Exchange.Contacts.Services.Folders
{
    internal class ExchangeFolderSynchronizer : FolderSynchronizer
    {
        private readonly ILogger logger;
        private readonly ITelemetry telemetry;

        public ExchangeFolderSynchronizer(
            INewFolderSynchronizer newFolderSynchronizer,
            IUpdatedFolderSynchronizer updatedFolderSynchronizer,
            IRemovedFolderSynchronizer removedFolderSynchronizer,
            ILogger logger,
            ITelemetry telemetry)
            : base(newFolderSynchronizer, updatedFolderSynchronizer, removedFolderSynchronizer)
        {
            this.logger = logger;
            this.telemetry = telemetry;
        }

        public override async Task Synchronize(ulong folderId, FolderFlags folderFlags, CancellationToken cancellationToken)
        {
            try
            {
                // ConfigureAwait(false) lets the base work resume without the caller's
                // synchronization context.
                await base.Synchronize(folderId, folderFlags, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex) when (ex.IsSpoolerHandledException())
            {
                throw;
            }
            catch (ServiceResponseException sre)
            {
                logger.LogError($"{nameof(ExchangeFolderSynchronizer)}: Failed to synchronize folder {folderId} with folder flags {folderFlags} with error code {sre.ErrorCode}. Due to the following exception:");
                logger.LogServiceResponseException(sre);
                telemetry.SendServiceResponseException(sre, nameof(Synchronize));
            }
            catch (Exception ex)
            {
                logger.LogError($"{nameof(ExchangeFolderSynchronizer)}: Failed to synchronize folder {folderId} with folder flags {folderFlags}. Due to the following exception:", ex);
                telemetry.SendException(ex, false);
            }
        }
    }
}
