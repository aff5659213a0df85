/*
 * Builds a forward response for a calendar item stored on Exchange, either for the whole item or
 * for one occurrence of a recurring series. With no recurrence id, the item is bound first as a
 * meeting request and, if that fails, as an appointment. With a recurrence id, the series master
 * is loaded and its start and the requested occurrence time are converted to the series' start
 * time zone. The occurrence number calculator then turns these values into the index used to bind
 * that occurrence. Failures other than spooler-handled ones are logged and sent to telemetry
 * instead of being thrown.
 */
using Microsoft.Exchange.WebServices.Data;
using QuareFen.Telemetry;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Exchange.Extensions;
using OfficeSuite.Organizer.Exchange.Helpers;

namespace OfficeSuite.Organizer.Exchange.Calendar.Services.Events.Internal
{
    using Logger = OfficeSuite.Framework.ILogger;

    internal class ExchangeEventForwarder : IExchangeEventForwarder
    {
        private readonly Logger logger;
        private readonly ITelemetry telemetry;
        private readonly IExchangeOccurrenceNumberCalculator occurrenceNumberCalculator;
        /// <summary>
        /// Loads only the properties that the occurrence lookup reads: the start, the start time
        /// zone, the all-day flag and the recurrence pattern.
        /// </summary>
        private static readonly PropertySet appointmentPropertySet =
            new(AppointmentSchema.Start, AppointmentSchema.StartTimeZone, AppointmentSchema.IsAllDayEvent, AppointmentSchema.Recurrence);

        public ExchangeEventForwarder(
            Logger logger,
            ITelemetry telemetry,
            IExchangeOccurrenceNumberCalculator occurrenceNumberCalculator)
        {
            this.logger = logger;
            this.telemetry = telemetry;
            this.occurrenceNumberCalculator = occurrenceNumberCalculator;
        }

        public ResponseMessage GetEventResponseMessage(
            ExchangeService exchangeService,
            string remoteId,
            long recurrenceId,
            CancellationToken cancellationToken)
        {
            ResponseMessage? messageResponse = null;

            // Zero marks a request for the item itself rather than for a single occurrence.
            if (recurrenceId == 0)
            {
                try
                {
                    var meetingRequest =
                        ((EmailMessage)MeetingRequest.Bind(exchangeService, new ItemId(remoteId), cancellationToken)).CreateForward();
                    messageResponse = meetingRequest;
                }
                catch { }

                if (messageResponse == null)
                {
                    try
                    {
                        messageResponse = Appointment.Bind(exchangeService, new ItemId(remoteId), cancellationToken).CreateForward();
                    }
                    catch (Exception ex) when (ServiceExceptionHelper.IsSpoolerHandledException(ex))
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        if (ex is ServiceResponseException serviceError)
                        {
                            logger.LogServiceResponseException(serviceError);
                            telemetry.SendServiceResponseException(serviceError, nameof(GetEventResponseMessage));
                        }
                        else
                        {
                            logger.LogError(ex);
                            telemetry.SendException(ex);
                        }
                    }
                }
            }
            else
            {
                try
                {
                    Appointment appointment = Appointment.Bind(exchangeService, new ItemId(remoteId), appointmentPropertySet, cancellationToken);
                    DateTime appointmentStartTime = appointment.Start;
                    // The recurrence id is read as a tick count in UTC.
                    DateTime recurrenceIdDate = new DateTime(recurrenceId, DateTimeKind.Utc);
                    // For timed events, both values are shifted into the series' start time zone
                    // so the calculator compares them on the same local clock as the pattern;
                    // all-day events keep their stored values.
                    if (!appointment.IsAllDayEvent)
                    {
                        appointmentStartTime = appointmentStartTime.FromUtc(appointment.StartTimeZone.Id);
                        recurrenceIdDate = recurrenceIdDate.FromUtc(appointment.StartTimeZone.Id);
                    }
                    else
                    {
                        _ = TimeZoneInfo.ConvertTimeFromUtc(appointment.Start, appointment.StartTimeZone);
                    }
                    // The resulting number is the one-based occurrence index that BindToOccurrence
                    // expects.
                    var occurrenceNumber = occurrenceNumberCalculator.CalculateOccurrenceNumber(appointmentStartTime, appointment.Recurrence, recurrenceIdDate);
                    messageResponse = Appointment.BindToOccurrence(exchangeService, new ItemId(remoteId), occurrenceNumber, cancellationToken).CreateForward();
                }
                catch (Exception ex) when (ServiceExceptionHelper.IsSpoolerHandledException(ex))
                {
                    throw;
                }
                catch (Exception ex)
                {
                    if (ex is ServiceResponseException serviceError)
                    {
                        logger.LogServiceResponseException(serviceError);
                        telemetry.SendServiceResponseException(serviceError, nameof(GetEventResponseMessage));
                    }
                    else
                    {
                        logger.LogError(ex);
                        telemetry.SendException(ex);
                    }
                }
            }

            return messageResponse!;
        }
    }
}
