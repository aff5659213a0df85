using Ical.Net.CalendarComponents;
using Ical.Net.Collections;
using Ical.Net.DataTypes;

namespace OfficeSuite.Calendar.Core.iCalendar
{
    /// <summary>
    /// This class extends <see cref="CalendarEvent"/> in order to add some missing properties to it.
    /// </summary>
    internal class ExtendedCalendarEvent : CalendarEvent
    {
        /// <summary>
        /// The property is used to send an alternative description of the iCalendar object (X-ALT-DESC). 
        /// Used to send an HTML event description to be processed by the calendar client 
        /// and displayed in the event details
        /// </summary>
        public ExtendedAlternativeDescription X_ALT_DESC
        {
            // Stored and looked up under the full name including the FMTTYPE=text/html parameter
            // text, not under X_ALT_DESC_KEY alone.
            get => Properties.Get<ExtendedAlternativeDescription>(iCalendarProperties.X_ALT_DESC);
            set => Properties.Set(iCalendarProperties.X_ALT_DESC, value);
        }

        /// <summary>
        /// The property is used to define the relative priority for calendar processing.
        /// Used when the certain calendar event must have higher priority (e.g. canceled event)
        /// which will cause the calendar client to highlight the event (e.g notification)
        /// </summary>
        public int X_MICROSOFT_CDO_IMPORTANCE
        {
            // Unlike the alternative description properties, this uses the bare key constant, and
            // the value is kept as an int.
            get => Properties.Get<int>(iCalendarProperties.X_MICROSOFT_CDO_IMPORTANCE_KEY);
            set => Properties.Set(iCalendarProperties.X_MICROSOFT_CDO_IMPORTANCE_KEY, value);
        }

        /// <summary>
        /// The property is used to send an alternative comment with HTML formatting
        /// for the event. Which will be used for cancelled events.
        /// </summary>
        public ExtendedAlternativeDescription X_ALT_COMMENT
        {
            // Like X_ALT_DESC, the key carries the FMTTYPE=text/html parameter text, so it does
            // not match X_ALT_COMMENT_KEY alone.
            get => Properties.Get<ExtendedAlternativeDescription>(iCalendarProperties.X_ALT_COMMENT);
            set => Properties.Set(iCalendarProperties.X_ALT_COMMENT, value);
        }

        /// <summary>
        /// The property is used to define the unique meeting url that will be used to join online
        /// the meeting.
        /// Note: X-* properties are used to extend the existing properties. There is no standard
        /// for online meetings in iCalendar so everything here is based on guessing.
        /// </summary>
        public string X_ONLINE_MEETING
        {
            // Each online-meeting property reads and writes only its own name, because clients use
            // different names for the join link. Setting one does not fill in the others.
            get => Properties.Get<string>(iCalendarProperties.X_ONLINE_MEETING);
            set => Properties.Set(iCalendarProperties.X_ONLINE_MEETING, value);
        }

        /// <summary>
        /// The property is used to define the unique meeting url that will be used to join online
        /// the meeting.
        /// Note: X-* properties are used to extend the existing properties. There is no standard
        /// for online meetings in iCalendar so everything here is based on guessing.
        /// </summary>
        public string X_MAILCLIENT_ONLINE_MEETING
        {
            get => Properties.Get<string>(iCalendarProperties.X_MAILCLIENT_ONLINE_MEETING);
            set => Properties.Set(iCalendarProperties.X_MAILCLIENT_ONLINE_MEETING, value);
        }

        /// <summary>
        /// The property is used to define the unique meeting url that will be used to join online
        /// the meeting.
        /// Note: X-* properties are used to extend the existing properties. There is no standard
        /// for online meetings in iCalendar so everything here is based on guessing.
        /// </summary>
        public string X_MICROSOFT_SKYPETEAMSMEETINGURL
        {
            get => Properties.Get<string>(iCalendarProperties.X_MICROSOFT_SKYPETEAMSMEETINGURL);
            set => Properties.Set(iCalendarProperties.X_MICROSOFT_SKYPETEAMSMEETINGURL, value);
        }

        /// <summary>
        /// Raw string value, stored under the name of the same constant in iCalendarProperties.
        /// </summary>
        public string X_MICROSOFT_SKYPETEAMSPROPERTIES
        {
            get => Properties.Get<string>(iCalendarProperties.X_MICROSOFT_SKYPETEAMSPROPERTIES);
            set => Properties.Set(iCalendarProperties.X_MICROSOFT_SKYPETEAMSPROPERTIES, value);
        }

        /// <summary>
        /// Raw string value, stored under the name of the same constant in iCalendarProperties.
        /// </summary>
        public string X_ONLINE_MEETING_PROPERTIES
        {
            get => Properties.Get<string>(iCalendarProperties.X_ONLINE_MEETING_PROPERTIES);
            set => Properties.Set(iCalendarProperties.X_ONLINE_MEETING_PROPERTIES, value);
        }

        /// <summary>
        /// The property is used to define the unique meeting url that will be used to join online
        /// the meeting.
        /// Note: X-* properties are used to extend the existing properties. There is no standard
        /// for online meetings in iCalendar so everything here is based on guessing.
        /// </summary>
        public string X_MICROSOFT_SCHEDULINGSERVICEUPDATEURL
        {
            get => Properties.Get<string>(iCalendarProperties.X_MICROSOFT_SCHEDULINGSERVICEUPDATEURL);
            set => Properties.Set(iCalendarProperties.X_MICROSOFT_SCHEDULINGSERVICEUPDATEURL, value);
        }

        /// <summary>
        /// The property is used to define the unique meeting Url that can be used to join online the meeting.
        /// Note: X-* properties are used to extend the existing properties. There is no standard 
        /// for online meetings in    iCalendar so everything here is based on guessing
        /// </summary>
        public string X_ONLINE_MEETING_UPDATE
        {
            get => Properties.Get<string>(iCalendarProperties.X_ONLINE_MEETING_UPDATE);
            set => Properties.Set(iCalendarProperties.X_ONLINE_MEETING_UPDATE, value);
        }
        /// <summary>
        /// The property is used to define the unique meeting url that will be used to join online
        /// the meeting.
        /// Note: X-* properties are used to extend the existing properties. There is no standard
        /// for online meetings in iCalendar so everything here is based on guessing.
        /// </summary>
        public string X_MICROSOFT_ONLINEMEETINGCONFLINK
        {
            get => Properties.Get<string>(iCalendarProperties.X_MICROSOFT_ONLINEMEETINGCONFLINK);
            set => Properties.Set(iCalendarProperties.X_MICROSOFT_ONLINEMEETINGCONFLINK, value);
        }

        /// <summary>
        /// The property is used to define the unique meeting Url that can be used to join online the meeting.
        /// Note: X-* properties are used to extend the existing properties. There is no standard 
        /// for online meetings in    iCalendar so everything here is based on guessing
        /// </summary>
        public string X_ONLINE_MEETING_CONFLINK
        {
            get => Properties.Get<string>(iCalendarProperties.X_ONLINE_MEETING_CONFLINK);
            set => Properties.Set(iCalendarProperties.X_ONLINE_MEETING_CONFLINK, value);
        }
    }


}
