/*
 * Fetches free/busy data for a list of attendees from Exchange with one availability request and
 * turns each attendee's calendar events into FreeBusy entries in the calendar core's own status
 * values. Fetch does the request and conversion, and LegacyFreeBusyStatusToFreeBusyStatus maps
 * each event's status. Errors are logged and sent to telemetry instead of being thrown, except
 * those that IsSpoolerHandledException flags.
 */
using Microsoft.Exchange.WebServices.Data;
using QuareFen.Telemetry;
using OfficeSuite.Calendar.Core.Data;
using OfficeSuite.Framework;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions;
using OfficeSuite.Organizer.Exchange.Extensions;
using OfficeSuite.Organizer.Exchange.Helpers;

namespace OfficeSuite.Organizer.Exchange.Calendar.Services
{
    internal class ExchangeFreeBusyDataProvider : IFreeBusyDataProvider
    {
        private readonly ExchangeService exchangeService;
        private readonly OfficeSuite.Framework.ILogger logger;
        private readonly ITelemetry telemetry;

        public ExchangeFreeBusyDataProvider(ExchangeService exchangeService, OfficeSuite.Framework.ILogger logger, ITelemetry telemetry)
        {
            this.exchangeService = exchangeService;
            this.logger = logger;
            this.telemetry = telemetry;
        }
        /// <summary>
        /// Runs synchronously and returns an already completed task. The result holds one FreeBusy
        /// per attendee whose availability result is Success, and attendees with any other result
        /// are skipped without logging.
        /// </summary>
        public Task<IEnumerable<OfficeSuite.Calendar.Core.Data.FreeBusy>> Fetch(DateTime startUtc, DateTime endUtc, string organizer, string[] attendees, CancellationToken cancellationToken)
        {
            logger.LogInfo($"{nameof(ExchangeFreeBusyDataProvider)}: Executed for organizer {organizer}");

            List<OfficeSuite.Calendar.Core.Data.FreeBusy> freeBusies = new List<OfficeSuite.Calendar.Core.Data.FreeBusy>();

            try
            {
                List<AttendeeInfo> attendeeInfos = attendees.Select(x => new AttendeeInfo(x)).ToList();
                // All attendees go in a single call, and AvailabilityData.FreeBusy asks only for
                // their events over the window from startUtc to endUtc, not for meeting
                // suggestions.
                GetUserAvailabilityResults response = exchangeService.GetUserAvailability(attendeeInfos, new TimeWindow(startUtc, endUtc), AvailabilityData.FreeBusy, cancellationToken);

                // Response i is paired with attendees[i] at the FreeBusy construction below, so
                // this code depends on the availability results coming back in the same order as
                // attendeeInfos.
                for (int i = 0; i < response.AttendeesAvailability.Count; i++)
                {
                    AttendeeAvailability attendeeResponse = response.AttendeesAvailability[i];
                    if (attendeeResponse.Result == ServiceResult.Success)
                    {
                        var freebusyEntries = new List<FreeBusyEntry>();

                        foreach (var calendarEvent in attendeeResponse.CalendarEvents)
                        {
                            var entry = new FreeBusyEntry(
                                calendarEvent.StartTime,
                                calendarEvent.EndTime,
                                LegacyFreeBusyStatusToFreeBusyStatus(calendarEvent.FreeBusyStatus)
                                );
                            freebusyEntries.Add(entry);
                        }

                        // Each FreeBusy spans the whole requested window rather than the span of
                        // its events, and it names exactly one attendee.
                        var freebusy = new OfficeSuite.Calendar.Core.Data.FreeBusy(startUtc, endUtc, organizer, new List<string> { attendees[i] }, freebusyEntries);
                        freeBusies.Add(freebusy);
                    }
                }

                logger.LogInfo($"{nameof(ExchangeFreeBusyDataProvider)}: Completed free busy request for organizer {organizer}");
            }
            catch (Exception ex) when (ex.IsSpoolerHandledException())
            {
                // Exceptions flagged by IsSpoolerHandledException reach the caller without being
                // logged. Any other exception is logged and reported, and the method still returns
                // the entries collected before the failure, which may be none.
                throw;
            }
            catch(ServiceResponseException srex)
            {
                logger.LogInfo($"{nameof(ExchangeFreeBusyDataProvider)}: Failed to retrieve free busy.");
                logger.LogError($"{nameof(ExchangeFreeBusyDataProvider)}: Operation for organizer {organizer} failed, because of an exception");

                logger.LogServiceResponseException(srex);
                telemetry.SendServiceResponseException(srex, nameof(Fetch));
            }
            catch (Exception ex)
            {
                logger.LogInfo($"{nameof(ExchangeFreeBusyDataProvider)}: Failed to retrieve free busy.");
                logger.LogError($"{nameof(ExchangeFreeBusyDataProvider)}: Operation for organizer {organizer} failed, because of an exception", ex);

                telemetry.SendException(ex, false);
            }
            
            return Task.FromResult(freeBusies.AsEnumerable());
        }
        public OfficeSuite.Calendar.Core.Data.FreeBusyStatus LegacyFreeBusyStatusToFreeBusyStatus(LegacyFreeBusyStatus lfb)
        {
            // Tentative maps to BusyTentative and OOF to BusyUnavailable. NoData, and any value
            // not listed here, falls to Busy, so an attendee whose availability is unknown is
            // shown as busy.
            switch (lfb)
            {
                case LegacyFreeBusyStatus.Free:
                    return OfficeSuite.Calendar.Core.Data.FreeBusyStatus.Free;
                case LegacyFreeBusyStatus.Tentative:
                    return OfficeSuite.Calendar.Core.Data.FreeBusyStatus.BusyTentative;
                case LegacyFreeBusyStatus.Busy:
                    return OfficeSuite.Calendar.Core.Data.FreeBusyStatus.Busy;
                case LegacyFreeBusyStatus.OOF:
                    return OfficeSuite.Calendar.Core.Data.FreeBusyStatus.BusyUnavailable;
                case LegacyFreeBusyStatus.NoData:
                    return OfficeSuite.Calendar.Core.Data.FreeBusyStatus.Busy;
            }
            return OfficeSuite.Calendar.Core.Data.FreeBusyStatus.Busy;
        }
    }
}
