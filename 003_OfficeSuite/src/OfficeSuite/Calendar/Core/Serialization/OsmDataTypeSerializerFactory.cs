/*
 * Chooses the serializer for each iCalendar data type, putting the app's own serializers in place
 * for attendees and organizers. The checks run in order and the first base type the requested type
 * is assignable to wins. This means Attendee and Organizer subclasses also get the Osm
 * serializers, and every later branch only sees types that no earlier check matched.
 */
using Ical.Net.DataTypes;
using Ical.Net.Serialization;
using Ical.Net.Serialization.DataTypes;
using System;

namespace OfficeSuite.Calendar.Core.Serialization;

public class OsmDataTypeSerializerFactory : ISerializerFactory
{
    /// <summary>
    /// A null type returns null. Any type that matches no check falls through to StringSerializer.
    /// </summary>
    public virtual ISerializer Build(Type objectType, SerializationContext ctx)
    {
        if (objectType != null)
        {
            if (typeof(Attachment).IsAssignableFrom(objectType))
            {
                return new AttachmentSerializer(ctx);
            }

            if (typeof(Attendee).IsAssignableFrom(objectType))
            {
                return new OsmAttendeeSerializer(ctx);
            }

            if (typeof(Ical.Net.DataTypes.Organizer).IsAssignableFrom(objectType))
            {
                return new OsmOrganizerSerializer(ctx);
            }

            // From here on, each type is mapped to the stock Ical.Net serializer for that type.
            if (typeof(CalDateTime).IsAssignableFrom(objectType))
            {
                return new DateTimeSerializer(ctx);
            }

            if (typeof(FreeBusyEntry).IsAssignableFrom(objectType))
            {
                return new FreeBusyEntrySerializer(ctx);
            }

            if (typeof(GeographicLocation).IsAssignableFrom(objectType))
            {
                return new GeographicLocationSerializer(ctx);
            }

            if (typeof(Ical.Net.DataTypes.Organizer).IsAssignableFrom(objectType))
            {
                return new OrganizerSerializer(ctx);
            }

            if (typeof(Period).IsAssignableFrom(objectType))
            {
                return new PeriodSerializer(ctx);
            }

            // PeriodList is matched by its full type name rather than by assignability, so only
            // that exact type qualifies and subclasses do not.
            if (objectType.FullName == "Ical.Net.DataTypes.PeriodList")
            {
                return new PeriodListSerializer(ctx);
            }

            if (typeof(RecurrencePattern).IsAssignableFrom(objectType))
            {
                return new RecurrencePatternSerializer(ctx);
            }

            if (typeof(RequestStatus).IsAssignableFrom(objectType))
            {
                return new RequestStatusSerializer(ctx);
            }

            if (typeof(StatusCode).IsAssignableFrom(objectType))
            {
                return new StatusCodeSerializer(ctx);
            }

            if (typeof(Trigger).IsAssignableFrom(objectType))
            {
                return new TriggerSerializer(ctx);
            }

            if (typeof(UtcOffset).IsAssignableFrom(objectType))
            {
                return new UtcOffsetSerializer(ctx);
            }

            if (typeof(WeekDay).IsAssignableFrom(objectType))
            {
                return new WeekDaySerializer(ctx);
            }

            return new StringSerializer(ctx);
        }

        return null;
    }
}
