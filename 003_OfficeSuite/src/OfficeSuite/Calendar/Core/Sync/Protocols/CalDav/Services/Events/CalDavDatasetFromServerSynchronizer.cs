/*
 * Downloads one CalDAV event dataset from the server and converts it into a local EventDataset.
 * Synchronize checks its argument, logs, and hands ExecuteImpl to the operation executor, which
 * produces the SyncOperationResult. ExecuteImpl asks the downloader for data in batches of five
 * and parses the first entry that carries event data with the calendar loader. It then wraps the
 * parsed events with that entry's ETag and URI and the input dataset's folder id through the
 * adapter factory. A parse failure raises InvalidOperationException, and so does an empty
 * response, except for accounts whose address contains the exempted fragment, where the result is
 * null.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Calendar.Core.Adapters.ToCalNet;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Events;
using OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.Services.Events.Internal;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync.Data;
using OfficeSuite.Organizer.Core.Sync.Interfaces;
using OfficeSuite.Framework;
using OfficeSuite.Protocols.Http.Dav.Communication.Report;

namespace OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.Services.Events;

internal class CalDavDatasetFromServerSynchronizer : IDatasetFromServerProtocolSynchronizer
{
    private readonly ILogger logger;
    private readonly IAccountEmailAddressService accountEmailAddressService;
    private readonly ISynchronizationOperationExecutor operationExecutor;
    private readonly ICalendarLoader calendarLoader;
    private readonly IEventDatasetAdapterFactory eventDatasetAdapterFactory;
    private readonly ICalDavEventDataDownloader eventDataDownloader;

    public CalDavDatasetFromServerSynchronizer(
        ILogger logger,
        IAccountEmailAddressService accountEmailAddressService,
        ISynchronizationOperationExecutor operationExecutor,
        ICalendarLoader calendarLoader,
        IEventDatasetAdapterFactory eventDatasetAdapterFactory,
        ICalDavEventDataDownloader eventDataDownloader)
    {
        this.logger = logger;
        this.accountEmailAddressService = accountEmailAddressService;
        this.operationExecutor = operationExecutor;
        this.calendarLoader = calendarLoader;
        this.eventDatasetAdapterFactory = eventDatasetAdapterFactory;
        this.eventDataDownloader = eventDataDownloader;
    }

    /// <summary>
    /// Returns the adapted dataset, or null when no entry has data and the account address contains
    /// the exempted fragment. The caller receives this value inside the executor's result.
    /// </summary>
    private async Task<EventDataset> ExecuteImpl(EventDataset dataset, CancellationToken cancellationToken)
    {
        // Passed to the downloader as its batch size; how the request is split is decided there.
        const int downloadBatchSize = 5;
        var response = await eventDataDownloader.Download(dataset, downloadBatchSize, cancellationToken);

        EventDataset eventDataset = null;
        // The null-conditional lets null entries pass without error, so a response made only of
        // nulls or data-less entries counts as empty and falls to the else branch.
        if (response.Any(d => d?.EventData is not null))
        {
            // The first entry that has data is taken, so null or data-less entries before it are
            // skipped.
            var firstEvent = response.First(d => d?.EventData is not null);

            // A null loader result and a calendar without an Events collection both end up as null
            // here, and both are treated as a parse failure.
            var calendarEvents = calendarLoader.LoadCalendar(firstEvent.EventData)?.Events;
            if (calendarEvents is null)
            {
                logger.LogError($"{nameof(CalDavDatasetFromServerSynchronizer)}: Sync from server failed for dataset for dataset {dataset.FirstOrDefault()?.Summary}, because no events were parsed from string: \"{firstEvent?.EventData}\"");
                throw new InvalidOperationException($"{nameof(CalDavDatasetFromServerSynchronizer)}: Sync from server failed for dataset for dataset {dataset.FirstOrDefault()?.Summary}, because no events were parsed from string: \"{firstEvent?.EventData}\"");
            }

            // The ETag and URI come from the chosen server entry, not from the incoming dataset.
            // The folder id is carried over from the input, so the result stays in the same
            // folder.
            eventDataset = eventDatasetAdapterFactory.CreateAdapter(calendarEvents, firstEvent.ETag, firstEvent.Uri, dataset.FolderId);
        }
        else if (!accountEmailAddressService.GetCurrentAccountEmailAddress().Contains("@yahoo."))
        {
            logger.LogError($"{nameof(CalDavDatasetFromServerSynchronizer)}: Something went wrong. There's an empty response from the server for dataset {dataset.ComponentIdentifier} in folder: {dataset.FolderId}");
            throw new InvalidOperationException($"{nameof(CalDavDatasetFromServerSynchronizer)}: Sync from server failed for dataset: {dataset.ComponentIdentifier} in folder: {dataset.FolderId}");
        }

        return eventDataset;
    }

    /// <summary>Executes the asynchronously.</summary>
    /// <param name="dataset">The dataset.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>
    ///     <para>A task that represents the asynchronous read operation.</para>
    /// </returns>
    public Task<SyncOperationResult<EventDataset>> Synchronize(EventDataset dataset, CancellationToken cancellationToken)
    {
        if (dataset is null)
        {
            throw new ArgumentNullException(nameof(dataset));
        }

        logger.LogInfo($"{nameof(CalDavDatasetFromServerSynchronizer)}: Executed for dataset {dataset.FirstOrDefault()?.Summary} with Component ID {dataset.ComponentIdentifier}");

        // The executor receives a delegate rather than a started task, so ExecuteImpl runs under
        // whatever handling ExecuteAsync applies. The returned task is passed back without being
        // awaited here.
        Task<SyncOperationResult<EventDataset>> task = operationExecutor.ExecuteAsync(() => this.ExecuteImpl(dataset, cancellationToken));

        logger.LogInfo($"{nameof(CalDavDatasetFromServerSynchronizer)}: Completed synchronization for dataset {dataset.FirstOrDefault()?.Summary} with Component ID {dataset.ComponentIdentifier}");

        return task;
    }
}
