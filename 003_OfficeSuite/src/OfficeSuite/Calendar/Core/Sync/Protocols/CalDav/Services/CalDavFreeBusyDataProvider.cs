/*
 * Asks a CalDAV server when an organizer and a set of attendees are free or busy within a UTC time
 * window, and returns the answer as FreeBusy objects. Fetch builds and serializes an iCalendar
 * free-busy request. GetProtocolResponse finds the account's outbox through its stored folder
 * remote id, posts the request to that outbox's URI and parses each non-empty reply body.
 * Cancellation and disconnection reach the caller, while any other failure is logged and produces
 * an empty result.
 */
namespace OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.Services;

using Ical.Net;
using Ical.Net.CalendarComponents;
using Ical.Net.DataTypes;
using OfficeSuite.Calendar.Core.Data;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Dav.Communication.Post;
using OfficeSuite.Protocols.Http.Exceptions;

using FreeBusy = OfficeSuite.Calendar.Core.Data.FreeBusy;
using FreeBusyDataProvider = OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.IFreeBusyDataProvider;
using IcalFreeBusy = Ical.Net.CalendarComponents.FreeBusy;

internal class CalDavFreeBusyDataProvider : FreeBusyDataProvider
{
    private readonly ICalendarAddressService addressService;

    private readonly ILogger logger;

    private readonly IHttpRequestExecutor requestExecutor;

    private readonly ICalendarAccountDbContext dbContext;

    public CalDavFreeBusyDataProvider(
        ICalendarAddressService addressService,
        ILogger logger,
        IHttpRequestExecutor requestExecutor,
        ICalendarAccountDbContext dbContext)
    {
        this.addressService = addressService;
        this.logger = logger;
        this.requestExecutor = requestExecutor;
        this.dbContext = dbContext;
    }

    public async Task<IEnumerable<FreeBusy>> Fetch(
        DateTime startUtc,
        DateTime endUtc,
        string organizer,
        string[] attendees,
        CancellationToken cancellationToken)
    {
        this.logger.LogInfo($"{nameof(CalDavFreeBusyDataProvider)}: Executed for organizer {organizer}");

        IEnumerable<FreeBusy> allFreeBusyUsers = Enumerable.Empty<FreeBusy>();
        var freeBusyRequest = string.Empty;

        try
        {
            var request = new Calendar { Method = "REQUEST" };

            // Both bounds are marked as UTC, and each address gets a mailto: prefix so it is a
            // calendar user URI. An empty attendees array gives a request with no attendees.
            var calendarRequest = IcalFreeBusy.CreateRequest(
                new CalDateTime(startUtc, "UTC"),
                new CalDateTime(endUtc, "UTC"),
                new Organizer($"mailto:{organizer}"),
                attendees.Select(a => new Attendee("mailto:" + a)));

            request.FreeBusy.Add(calendarRequest);

            // The serialized text is kept in the outer variable so the catch block can log it. If
            // the failure happens before this point, the logged request is an empty string.
            freeBusyRequest = new Ical.Net.Serialization.CalendarSerializer().SerializeToString(request);

            var freeBusyResponse = await this.GetProtocolResponse(freeBusyRequest, cancellationToken);

            // ToList forces the lazy parsing in GetProtocolResponse to run here, inside the try
            // block, so bad iCalendar content is caught and logged.
            allFreeBusyUsers = freeBusyResponse.Select(f => new FreeBusy(f)).ToList();

            this.logger.LogInfo($"{nameof(CalDavFreeBusyDataProvider)}: Completed free busy request for organizer {organizer}");
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (ConnectionDisconnectedException)
        {
            throw;
        }
        catch (Exception exception)
        {
            this.logger.LogInfo($"{nameof(CalDavFreeBusyDataProvider)}: Failed to retrieve free busy. Request: {freeBusyRequest}");
            this.logger.LogError($"{nameof(CalDavFreeBusyDataProvider)}: Operation for organizer {organizer} failed, because of an exception", exception);
        }

        // This is empty if the request failed or no outbox was found.
        return allFreeBusyUsers;
    }

    /// <summary>
    /// Returns the outbox folder's remote id, or null when no outbox is stored. The null-forgiving
    /// operator only hides that null; the caller checks it with IsNullOrEmpty.
    /// </summary>
    private string GetOutboxRemoteId()
    {
        string? outboxRemoteId = null;
        var outboxFolder = this.dbContext.Folders.FindOutbox();
        if (outboxFolder is not null)
        {
            outboxRemoteId = outboxFolder.RemoteId;
        }

        return outboxRemoteId!;
    }

    private async Task<IEnumerable<IcalFreeBusy>> GetProtocolResponse(string freeBusyRequest, CancellationToken cancellationToken)
    {
        this.logger.LogInfo($"{nameof(CalDavFreeBusyDataProvider)}: Executing request {freeBusyRequest}");
        var freeBusy = Enumerable.Empty<IcalFreeBusy>();

        var outboxRemoteId = this.GetOutboxRemoteId();

        // Without an outbox there is no address to post to, so no network request is made.
        if (string.IsNullOrEmpty(outboxRemoteId))
        {
            this.logger.LogError($"{nameof(CalDavFreeBusyDataProvider)}: Could not find outbox Remote id.");
            return freeBusy;
        }

        Uri outboxUri = this.addressService.BuildResourceUri(outboxRemoteId);

        var freeBusyResponse = await this.requestExecutor.ExecuteAsync(
            new FreeBusyRequest(outboxUri, freeBusyRequest),
            cancellationToken);

        // Replies with empty content are skipped. Each remaining body is parsed as a calendar and
        // all its free-busy components are flattened into one sequence.
        freeBusy = freeBusyResponse
            .Where(r => !string.IsNullOrEmpty(r.Content))
            .Select(r => Calendar.Load(r.Content))
            .SelectMany(c => c.FreeBusy);

        return freeBusy;
    }
}
