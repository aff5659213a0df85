/*
 * Turns PST meeting and appointment items into iCalendar text. The item is read as an appointment,
 * converted to an event dataset and then a calendar adapter, given an iTIP method from its message
 * class, and serialized. Failures are logged and reported as false.
 */
using System;
using Ical.Net;
using Ical.Net.Serialization;
using OfficeSuite.Calendar.Core.Adapters.ToCalNet;
using OfficeSuite.Framework;
using XstReader;

namespace OfficeSuite.Organizer.Import.Pst;

internal class MessageAppointmentContentReader : IMessageAppointmentContentReader
{
    readonly ILogger logger;
    readonly IImportPstEventDatasetFactory importPstEventDatasetFactory;
    readonly ICalNetAdapterFactory calNetAdapterFactory;

    public MessageAppointmentContentReader(ILogger logger, IImportPstEventDatasetFactory importPstEventDatasetFactory, ICalNetAdapterFactory calNetAdapterFactory)
    {
        this.logger = logger;
        this.importPstEventDatasetFactory = importPstEventDatasetFactory;
        this.calNetAdapterFactory = calNetAdapterFactory;
    }

    public bool TryReadContent(PstMessage pstMessage, out string content, out string method)
    {
        var success = false;
        content = null;
        method = null;

        // Only classes starting with "IPM.Schedule.Meeting." or equal to "IPM.Appointment" are
        // read; every other message returns false with null outputs.
        if ((pstMessage.MessageClass?.StartsWith("IPM.Schedule.Meeting.") ?? false)
            || (pstMessage.MessageClass?.Equals("IPM.Appointment") ?? false))
        {
            try
            {
                var pstAppointment = PstAppointment.CreateAppointment(pstMessage);
                pstAppointment.ReadItemDetails();
                var eventDataset = importPstEventDatasetFactory.Create(pstAppointment);
                var calendar = calNetAdapterFactory.CreateAdapter(eventDataset);
                // For example, "IPM.Schedule.Meeting.Resp.Pos" matches the third branch and
                // becomes REPLY; meeting classes not listed leave the adapter's Method unchanged.
                if (pstMessage.MessageClass == "IPM.Schedule.Meeting.Request"
                    || pstMessage.MessageClass == "IPM.Schedule.Meeting.Notification.Forward"
                    || (pstMessage.MessageClass?.Equals("IPM.Appointment") ?? false))
                {
                    calendar.Method = "REQUEST";
                }
                else if (pstMessage.MessageClass == "IPM.Schedule.Meeting.Canceled")
                {
                    calendar.Method = "CANCEL";
                }
                else if (pstMessage.MessageClass.StartsWith("IPM.Schedule.Meeting.Resp."))
                {
                    calendar.Method = "REPLY";
                }
                var serializer = new CalendarSerializer();
                content = serializer.SerializeToString(calendar);
                method = calendar.Method;
                success = true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }

        return success;
    }
}
