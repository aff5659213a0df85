/*
 * Wraps the shared folder synchronization so that Exchange failures are logged and reported
 * instead of propagating. The base class, built from the new, updated and removed folder
 * synchronizers, does the work, and this override only adds error handling around it. Exceptions
 * that satisfy IsSpoolerHandledException pass through untouched, and any other failure ends in a
 * completed task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Telemetry;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Folders;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Exchange.Calendar.Services.Folders;
using OfficeSuite.Organizer.Exchange.Extensions;
using OfficeSuite.Organizer.Exchange.Helpers;

namespace OfficeSuite.Organizer.Exchange.Calendar.Services.Folders;

internal class ExchangeFolderSynchronizer(
    INewFolderSynchronizer newFolderSynchronizer,
    IUpdatedFolderSynchronizer updatedFolderSynchronizer,
    IRemovedFolderSynchronizer removedFolderSynchronizer,
    ILogger logger,
    ITelemetry telemetry) :
    OfficeSuite.Calendar.Core.Sync.Services.Folders.FolderSynchronizer(newFolderSynchronizer, updatedFolderSynchronizer,
        removedFolderSynchronizer)
{
    /// <summary>
    /// Catch order matters: the filtered clause comes first, so a ServiceResponseException that
    /// also satisfies IsSpoolerHandledException is rethrown rather than logged.
    /// </summary>
    public override async Task Synchronize(ulong folderId, FolderFlags folderFlags, CancellationToken cancellationToken)
    {
        try
        {
            await base.Synchronize(folderId, folderFlags, cancellationToken);
        }
        catch (Exception ex) when (ex.IsSpoolerHandledException())
        {
            throw;
        }
        catch (Microsoft.Exchange.WebServices.Data.ServiceResponseException sException)
        {
            // Service errors take a separate log and telemetry path so that the Exchange error
            // code is recorded.
            logger.LogError(
                $"{nameof(ExchangeFolderSynchronizer)}: Failed to synchronize folder {folderId} with folder flags {folderFlags} with error code {sException.ErrorCode}. Due to the following exception:");
            logger.LogServiceResponseException(sException);
            telemetry.SendServiceResponseException(sException, nameof(Synchronize));
        }
        catch (Exception ex)
        {
            logger.LogError(
                $"{nameof(ExchangeFolderSynchronizer)}: Failed to synchronize folder {folderId} with folder flags {folderFlags}. Due to the following exception:",
                exception: ex);
            // The exception is swallowed here, so the caller cannot tell this failure from
            // success.
            telemetry.SendException(ex);
        }
    }
}
