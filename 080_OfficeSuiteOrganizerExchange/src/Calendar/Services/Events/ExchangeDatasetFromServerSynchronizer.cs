/*
 * Runs a single download for a dataset through IDatasetDownloader.UnsafeDownload and reports the
 * outcome as a SyncOperationResult instead of an exception. Success is set only after the awaited
 * download returns, so a Success state always comes with the downloaded Data.
 * ServiceResponseException and all other exceptions are logged, sent to telemetry and end as
 * Failure, while spooler-handled exceptions propagate to the caller.
 */
using System;
using System.Linq;
using QuareFen.Telemetry;
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Events;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Organizer.Core.Sync.Data;
using OfficeSuite.Organizer.Core.Sync.Enums;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using ILogger = OfficeSuite.Framework.ILogger;
using OfficeSuite.Organizer.Exchange.Extensions;
using OfficeSuite.Organizer.Exchange.Helpers;

namespace OfficeSuite.Organizer.Exchange.Calendar.Services.Events;

/// <summary>
/// Wraps a server download in a SyncOperationResult. Failures leave State as Failure with no Data.
/// </summary>
internal class ExchangeDatasetFromServerSynchronizer : IDatasetFromServerProtocolSynchronizer
{
    private readonly ILogger logger;
    private readonly IDatasetDownloader datasetDownloader;
    private readonly ITelemetry telemetry;

    public ExchangeDatasetFromServerSynchronizer(
        ILogger logger,
        IDatasetDownloader datasetDownloader,
        ITelemetry telemetry)
    {
        this.logger = logger;
        this.datasetDownloader = datasetDownloader;
        this.telemetry = telemetry;
    }

    public async Task<SyncOperationResult<EventDataset>> Synchronize(EventDataset dataset, CancellationToken cancellationToken)
    {
        if (dataset == null) throw new ArgumentNullException(nameof(dataset));

        this.logger.LogInfo($"{nameof(ExchangeDatasetFromServerSynchronizer)}: Executed for dataset {dataset?.FirstOrDefault()?.Summary} with Component ID {dataset?.ComponentIdentifier}");

        // Failure is the value reported on every caught failure, because only a successful
        // download changes it.
        SyncOperationResult<EventDataset> result = new()
        {
            State = SyncOperationState.Failure
        };

        try
        {
            // UnsafeDownload is used instead of Download because, in ExchangeDatasetDownloader,
            // Download catches failures itself and returns null, which would reach this line and
            // be reported as Success with null Data.
            result.Data = await this.datasetDownloader.UnsafeDownload(dataset, cancellationToken);
            result.State = SyncOperationState.Success;
        }
        catch (System.Exception exception) when (exception.IsSpoolerHandledException())
        {
            // The filter is checked first, so spooler-handled exceptions escape to the caller
            // instead of being turned into a Failure result.
            throw;
        }
        catch (ServiceResponseException serviceResponseException)
        {
            // This catch sits before the general one because C# tries catch clauses in order, so
            // server errors get the response-specific logging and telemetry.
            this.logger.LogError("ExchangeDatasetFromServerSynchronizer.Execute: resulted in SyncOperationState.Failure!");
            this.logger.LogServiceResponseException(serviceResponseException);

            this.telemetry.SendServiceResponseException(serviceResponseException, nameof(Synchronize));
        }
        catch (System.Exception exception)
        {
            this.logger.LogError("ExchangeDatasetFromServerSynchronizer.Execute: resulted in SyncOperationState.Failure!", exception);
            this.telemetry.SendException(exception, false);
        }

        this.logger.LogInfo($"{nameof(ExchangeDatasetFromServerSynchronizer)}: Completed synchronization for dataset {dataset?.FirstOrDefault()?.Summary} with Component ID {dataset?.ComponentIdentifier}");

        // Returned on failure as well as success, so callers must look at State before relying on
        // Data.
        return result;
    }
}
