/*
 * Fetches one calendar appointment from Exchange by the dataset's remote id and turns it into a
 * new EventDataset for the same folder. UnsafeDownload does the work: it binds the appointment
 * with the shared calendar property set, hands it to the appointment-set downloader, and passes
 * that result with the account and folder id to the dataset factory. Download wraps it for callers
 * that want no exceptions: it skips datasets without a remote id, logs failures and reports them
 * to telemetry, and returns null unless the download succeeds. Spooler-handled exceptions are the
 * one kind that still escape Download.
 */
using System;
using System.Linq;
using QuareFen.Telemetry;
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Events;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using ILogger = OfficeSuite.Framework.ILogger;
using Task = System.Threading.Tasks.Task;
using OfficeSuite.Organizer.Exchange.Extensions;
using OfficeSuite.Organizer.Exchange.EntityFactories;
using OfficeSuite.Organizer.Exchange.Helpers;

namespace OfficeSuite.Organizer.Exchange.Calendar.Services.Events;

internal class ExchangeDatasetDownloader : IDatasetDownloader
{
    private readonly Account account;
    private readonly ILogger logger;
    private readonly ExchangeService exchangeService;
    private readonly OfficeSuite.Calendar.Core.ServiceInterfaces.ICalendarAddressService addressService;
    private readonly IExchangeEventDatasetFactory datasetFactory;
    private readonly IExchangeAppointmentSetDownloader appointmentSetDownloader;
    private readonly ITelemetry telemetry;

    public ExchangeDatasetDownloader(
        Account account,
        ILogger logger,
        ExchangeService exchangeService,
        OfficeSuite.Calendar.Core.ServiceInterfaces.ICalendarAddressService addressService,
        IExchangeEventDatasetFactory datasetFactory,
        IExchangeAppointmentSetDownloader appointmentSetDownloader,
        ITelemetry telemetry)
    {
        this.account = account;
        this.logger = logger;
        this.exchangeService = exchangeService;
        this.addressService = addressService;
        this.datasetFactory = datasetFactory;
        this.appointmentSetDownloader = appointmentSetDownloader;
        this.telemetry = telemetry;
    }

    /// <summary>
    /// Runs synchronously and wraps the finished dataset in a completed task; any exception from
    /// Bind, the downloader or the factory goes straight to the caller, which is what lets
    /// ExchangeDatasetFromServerSynchronizer tell failure from success.
    /// </summary>
    public Task<EventDataset> UnsafeDownload(
        EventDataset dataset,
        CancellationToken cancellationToken)
    {
        if (dataset == null) throw new ArgumentNullException(nameof(dataset));

        // Bind to an existing appointment using its unique identifier.
        var propertySet = ExchangeHelper.CalendarAppointmentPropertySet;

        // Only Download checks RemoteId for null before calling in, so a direct caller has to make
        // sure RemoteId is set itself.
        var appointment = Microsoft.Exchange.WebServices.Data.Appointment.Bind(this.exchangeService, new ItemId(dataset.RemoteId), propertySet, cancellationToken);

        var downloadResult = this.appointmentSetDownloader.Download(appointment, cancellationToken);

        // The new dataset takes the input's FolderId, so the downloaded data is attributed to the
        // same folder as the dataset passed in.
        return Task.FromResult(this.datasetFactory.Create(this.account, dataset.FolderId, downloadResult));
    }

    public Task<EventDataset> Download(
        EventDataset dataset,
        CancellationToken cancellationToken)
    {
        if (dataset == null) throw new ArgumentNullException(nameof(dataset));

        this.logger.LogInfo($"{nameof(ExchangeDatasetDownloader)}: Executed for dataset {dataset?.FirstOrDefault()?.Summary} with Component ID {dataset?.FirstOrDefault()?.ComponentIdentifier} FolderId: {dataset?.FolderId}");

        // Stays null unless UnsafeDownload succeeds; a null RemoteId, an empty dataset and every
        // caught failure all end with a null result.
        EventDataset result = null;

        if (dataset.RemoteId != null)
        {
            try
            {
                result = this.UnsafeDownload(dataset, cancellationToken).GetAwaiter().GetResult();
            }
            catch (Exception exception) when (exception.IsSpoolerHandledException())
            {
                // This filtered catch comes first so spooler-handled exceptions are rethrown
                // rather than being logged and absorbed by the broader catches below.
                throw;
            }
            catch (ServiceResponseException serviceResponseException)
            {
                // Exchange service errors get dedicated response logging and telemetry; result is
                // left null and the method goes on to return normally.
                this.logger.LogError($"{nameof(ExchangeDatasetDownloader)}: Operation for dataset {dataset?.RemoteId} failed, because of an exception");
                this.logger.LogServiceResponseException(serviceResponseException);

                this.telemetry.SendServiceResponseException(serviceResponseException, nameof(Download));
            }
            catch (System.Exception exception)
            {
                this.logger.LogError($"{nameof(ExchangeDatasetDownloader)}: Operation for dataset {dataset?.RemoteId} failed, because of an exception:", exception);
                this.telemetry.SendException(exception, false);
            }
        }
        else if (!dataset.Any())
        {
            // A dataset with no RemoteId and no items lands here; one that has items but no
            // RemoteId falls through to the branch below.
            this.logger.LogInfo($"{nameof(ExchangeDatasetDownloader)}: Dataset is empty! Dataset {dataset.ComponentIdentifier} in folder {dataset.FolderId}");
        }
        else
        {
            this.logger.LogInfo($"{nameof(ExchangeDatasetDownloader)}: Dataset RemoteId was null! Dataset {dataset.ComponentIdentifier} in folder {dataset.FolderId}");
        }

        this.logger.LogInfo($"{nameof(ExchangeDatasetDownloader)}: Completed synchronization for dataset {dataset?.FirstOrDefault()?.Summary} with Component ID {dataset?.ComponentIdentifier} FolderId: {dataset?.FolderId}");

        return Task.FromResult(result);
    }
}
