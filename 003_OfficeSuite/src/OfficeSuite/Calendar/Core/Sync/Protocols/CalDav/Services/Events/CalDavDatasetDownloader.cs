/*
 * Fetches the server copy of one event dataset over CalDAV and turns it into a new EventDataset.
 * Download is the entry point. It calls UnsafeDownload and lets cancellation, connection loss and
 * a null dataset propagate. Every other failure becomes a logged null result. UnsafeDownload
 * contacts the server only when the dataset has a RemoteId. It resolves that id to a resource URI,
 * downloads the iCalendar file, parses it with the calendar loader, and passes the parsed events
 * to the adapter factory.
 */
using OfficeSuite.Calendar.Core.Adapters.ToCalNet;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Events;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Framework;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Dav.Communication.Get;
using OfficeSuite.Protocols.Http.Exceptions;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.Services.Events;

internal class CalDavDatasetDownloader : IDatasetDownloader
{
	private readonly ILogger logger;
	private readonly IHttpRequestExecutor requestExecutor;
	private readonly ICalendarAddressService addressService;
	private readonly ICalendarLoader calendarLoader;
	private readonly IEventDatasetAdapterFactory adapterFactory;

	public CalDavDatasetDownloader(
		ILogger logger,
		IHttpRequestExecutor requestExecutor,
		ICalendarAddressService addressService,
		ICalendarLoader calendarLoader,
		IEventDatasetAdapterFactory adapterFactory)
	{
		this.logger = logger;
		this.requestExecutor = requestExecutor;
		this.addressService = addressService;
		this.calendarLoader = calendarLoader;
		this.adapterFactory = adapterFactory;
	}

	/// <summary>
	/// Returns the downloaded dataset, or null when UnsafeDownload produced none or failed with any
	/// exception other than the three rethrown kinds.
	/// </summary>
	public async Task<EventDataset> Download(EventDataset dataset, CancellationToken cancellationToken)
	{
		EventDataset result = null;

		try
		{
			result = await UnsafeDownload(dataset, cancellationToken);
		}
		catch (OperationCanceledException)
		{
			logger.LogError($"{nameof(CalDavDatasetDownloader)}: " +
			                   $"Operation for dataset {dataset?.RemoteId} interrupted, " +
			                   $"because of {nameof(OperationCanceledException)}");
			// Cancellation and connection loss are logged and rethrown, so the caller sees them
			// instead of a null result.
			throw;
		}
		catch (ConnectionInterruptedException)
		{
			logger.LogError($"{nameof(CalDavDatasetDownloader)}: " +
				$"Operation for dataset {dataset?.RemoteId} interrupted, " +
				$"because of {nameof(ConnectionInterruptedException)}");
			throw;
		}
		catch (ArgumentNullException)
		{
			// A null dataset is rethrown without a log entry; it comes from the guard at the top
			// of UnsafeDownload.
			throw;
		}
		catch (Exception ex)
		{
			// Any other failure is logged at info level and swallowed, which leaves result null.
			logger.LogInfo($"{nameof(CalDavDatasetDownloader)}: " +
			                  $"Operation for dataset {dataset?.RemoteId} failed, " +
			                  $"because of an exception: ", ex);
		}

		// This completion entry is written both on success and after a swallowed failure, so on
		// its own it does not show that data was received.
		logger.LogInfo($"{nameof(CalDavDatasetDownloader)}: " +
		                  $"Completed synchronization for dataset {dataset?.FirstOrDefault()?.Summary} " +
		                  $"with Component ID {dataset?.ComponentIdentifier} " +
		                  $"FolderId: {dataset?.FolderId}");

		return result;
	}

	public async Task<EventDataset> UnsafeDownload(EventDataset dataset, CancellationToken cancellationToken)
	{
		if (dataset is null)
		{
			throw new ArgumentNullException(nameof(dataset));
		}

		Ical.Net.Calendar calendar = null;

		// Only a non-empty RemoteId names a server resource. Without one, no request is made,
		// calendar stays null and the method returns null.
		if (!string.IsNullOrEmpty(dataset.RemoteId))
		{
			var resourceAddress = addressService.BuildResourceUri(dataset.RemoteId);

			logger.LogInfo($"{nameof(CalDavDatasetDownloader)}: " +
			                  $"Requesting dataset {dataset?.RemoteId} with Summary \"{dataset?.FirstOrDefault()?.Summary}\" from server");

			var manager = new iCalendarFileDownloadRequest(resourceAddress);

			var response = await requestExecutor.ExecuteAsync(manager, cancellationToken);

			// Any exception from the request or from the loader propagates to Download.
			calendar = calendarLoader.LoadCalendar(response.Content);
		}
		else if (!dataset.Any())
		{
			logger.LogInfo($"{nameof(CalDavDatasetDownloader)}: " +
			                  $"Dataset is empty! Dataset {dataset.ComponentIdentifier} in folder {dataset.FolderId}");
		}
		else
		{
			logger.LogInfo($"{nameof(CalDavDatasetDownloader)}: " +
			                  $"Dataset RemoteId was null! Dataset {dataset.ComponentIdentifier} in folder {dataset.FolderId}");
		}

		logger.LogInfo($"{nameof(CalDavDatasetDownloader)}: " +
		                  $"Completed synchronization for dataset {dataset?.FirstOrDefault()?.Summary} " +
		                  $"with Component ID {dataset?.ComponentIdentifier} " +
		                  $"FolderId: {dataset?.FolderId}");

		EventDataset result = null;

		if (calendar != null && dataset != null)
		{
			// The new dataset holds the server's events but keeps the local VersionIdentifier,
			// RemoteId and FolderId.
			result = adapterFactory.CreateAdapter(
					calendar.Events, dataset.VersionIdentifier, dataset.RemoteId, dataset.FolderId);
		}

		return result;
	}
}
