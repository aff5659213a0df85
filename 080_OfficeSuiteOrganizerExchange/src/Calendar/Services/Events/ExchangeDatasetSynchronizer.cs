/*
 * Wraps the base synchronization of a calendar folder so that most failures are logged and
 * reported to telemetry instead of propagating. Exceptions that ServiceExceptionHelper classifies
 * as spooler-handled are rethrown unchanged. Exchange service response errors get their error code
 * logged and a dedicated telemetry report. Any other exception is logged and sent as a generic
 * exception.
 */
using Microsoft.Exchange.WebServices.Data;
using QuareFen.Telemetry;
using OfficeSuite.Calendar.Core.Sync.Services.Events;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Exchange.Extensions;
using OfficeSuite.Organizer.Exchange.Helpers;

namespace OfficeSuite.Organizer.Exchange.Calendar.Services.Events;

/// <summary>
/// Synchronizes Exchange calendar events with additional logging and Exchange-specific error handling.
/// </summary>
internal class ExchangeDatasetSynchronizer : DatasetSynchronizer
{
    /// <summary>
    /// Receives the exception reports; the logger used below is inherited from the base class.
    /// </summary>
    private readonly ITelemetry telemetry;

    public ExchangeDatasetSynchronizer(ILogger logger, INewDatasetSynchronizer newDatasetSynchronizer,
        IUpdatedDatasetSynchronizer updatedDatasetSynchronizer, IRemovedDatasetSynchronizer removedDatasetSynchronizer,
        ITelemetry telemetry)
        : base(logger, newDatasetSynchronizer, updatedDatasetSynchronizer, removedDatasetSynchronizer)
    {
        this.telemetry = telemetry;
    }

    public override async Task Synchronize(string remoteId, string componentId, ulong folderId, SyncFlag syncFlag,
        CancellationToken cancellationToken, CancellationToken shutdownToken)
    {
        try
        {
            await base.Synchronize(remoteId, componentId, folderId, syncFlag, cancellationToken, shutdownToken);
        }
        catch (Exception ex) when (ServiceExceptionHelper.IsSpoolerHandledException(ex))
        {
            // This filter is checked first, so spooler-handled exceptions, including
            // ServiceResponseException ones, skip the logging branches below and keep their
            // original stack trace.
            throw;
        }
        catch (ServiceResponseException ex)
        {
            logger.LogError(
                $"{nameof(ExchangeDatasetSynchronizer)}.{nameof(Synchronize)}: Failed to synchronize event with error code: {ex.ErrorCode}. Exception:");
            logger.LogServiceResponseException(ex);

            telemetry.SendServiceResponseException(ex, nameof(Synchronize));
        }
        catch (Exception ex)
        {
            logger.LogError($"{nameof(ExchangeDatasetSynchronizer)}.{nameof(Synchronize)}: Failed to synchronize event. Exception:", ex);
            // After this branch the method returns normally, so callers awaiting it see no
            // exception.
            telemetry.SendException(ex, false);
        }
    }
}
