/*
 * Fetches the calendar data for one event dataset from a CalDAV server by the dataset's remote id,
 * retrying the request until an item carries event data or the attempts run out. The address
 * service builds the resource URI, which is cut back to its parent collection and sent with the
 * single uid through the request executor. A URI that cannot be built raises an exception instead
 * of returning a result.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Framework;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Dav.Communication.Report;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.Services.Events.Internal;

internal class CalDavEventDataDownloader : ICalDavEventDataDownloader
{
    private readonly ILogger logger;
    private readonly IHttpRequestExecutor requestExecutor;
    private readonly ICalendarAddressService addressService;

    public CalDavEventDataDownloader(ILogger logger, IHttpRequestExecutor requestExecutor, ICalendarAddressService addressService)
    {
        this.logger = logger;
        this.requestExecutor = requestExecutor;
        this.addressService = addressService;
    }

    /// <summary>
    /// With maxAttempts of zero or less the loop never runs, so no request is sent, an empty
    /// sequence is returned and the error log below fires.
    /// </summary>
    public async Task<IEnumerable<CalendarEventData>> Download(EventDataset dataset, int maxAttempts, CancellationToken cancellationToken)
    {
        if (dataset is null)
        {
            throw new ArgumentNullException(nameof(dataset));
        }

        logger.LogInfo($"{nameof(CalDavEventDataDownloader)}: Executed for dataset {dataset.FirstOrDefault()?.Summary} with UID {dataset.RemoteId}");

        var attempts = 1;
        var downloadedData = Enumerable.Empty<CalendarEventData>();
        var resourceUri = addressService.BuildResourceUri((dataset.RemoteId));
        if (resourceUri != null)
        {
            // Drops the last path segment so the request targets the collection, e.g.
            // ".../calendars/work/abc.ics" becomes ".../calendars/work/" with its trailing slash
            // kept.
            var absoluteUri = resourceUri.AbsoluteUri.Remove(resourceUri.AbsoluteUri.Length - resourceUri.Segments.Last().Length);
            var datasetBaseUri = new Uri(absoluteUri);
            var uids = new List<string>
            {
                dataset.RemoteId
            };
            var datasetRequest = new CalendarEventsDataRequest(datasetBaseUri, uids);

            while (attempts <= maxAttempts)
            {
                logger.LogInfo($"{nameof(CalDavEventDataDownloader)}: Attempt {attempts}/{maxAttempts} for downloading dataset {dataset?.FirstOrDefault()?.Summary} with UID {dataset.RemoteId} from server");
                downloadedData = await requestExecutor.ExecuteAsync(datasetRequest, cancellationToken).ConfigureAwait(false);

                // Success means at least one returned item has non-null EventData; retries follow
                // at once, with no delay between attempts.
                if (attempts == maxAttempts || downloadedData.Any(d => d?.EventData != null))
                {
                    logger.LogInfo($"{nameof(CalDavEventDataDownloader)}: Attempt {attempts}/{maxAttempts} for downloading dataset {dataset?.FirstOrDefault()?.Summary} with UID {dataset.RemoteId} from server");
                    break;
                }

                attempts++;
                logger.LogWarn($"{nameof(CalDavEventDataDownloader)}: Calendar server did not return any data for dataset {dataset.RemoteId}. \nRetrying...");
            }

            // A result without event data is logged but still returned, so callers must check
            // EventData themselves.
            if (!downloadedData.Any(d => d?.EventData != null))
            {
                logger.LogError($"{nameof(CalDavEventDataDownloader)}: Error, couldn't build URL for dataset {dataset?.FirstOrDefault()?.Summary} with UID {dataset.RemoteId}");
            }
        }
        else
        {
            logger.LogError($"{nameof(CalDavEventDataDownloader)}: Executed for dataset {dataset?.FirstOrDefault()?.Summary} with UID {dataset?.RemoteId}");
            // A null resource URI is treated as a hard failure rather than an empty download.
            throw new InvalidOperationException($"{nameof(CalDavEventDataDownloader)}: Error, couldn't build URL for dataset {dataset?.FirstOrDefault()?.Summary} with UID {dataset?.RemoteId}");
        }

        return downloadedData;
    }
}
