/*
 * Creates an empty calendar component for an iCalendar object name. Each known name gets its own
 * concrete type, and any other name gets a generic component. The isExchange flag given at
 * construction is passed only to event components.
 */
using Ical.Net.CalendarComponents;
using System;

namespace OfficeSuite.Calendar.Core.Serialization
{
    public class CalendarComponentFactory
    {
        private readonly bool isExchange;

        public CalendarComponentFactory(bool isExchange)
        {
            this.isExchange = isExchange;
        }

        public virtual ICalendarComponent Build(string objectName)
        {
            ICalendarComponent result;

            // ToUpper makes the match case-insensitive, so "vevent" becomes "VEVENT" and takes the
            // event branch. The upper-cased text is also the name stored on the result. A null
            // objectName throws here.
            var name = objectName.ToUpper();
            switch (name)
            {
                case "VALARM":
                    {
                        result = new Alarm();
                    }
                    break;
                case "VEVENT":
                    {
                        // Only events receive the isExchange flag; every other component type is
                        // built without it.
                        result = new OsmCalendarEvent(isExchange);
                    }
                    break;
                case "VFREEBUSY":
                    {
                        result = new FreeBusy();
                    }
                    break;
                case "VJOURNAL":
                    {
                        result = new Journal();
                    }
                    break;
                case "VTIMEZONE":
                    {
                        result = new VTimeZone();
                    }
                    break;
                case "VTODO":
                    {
                        result = new Todo();
                    }
                    break;
                case "VCALENDAR":
                    {
                        result = new OsmCalendar();
                    }
                    break;
                default:
                    {
                        // An unrecognised name, such as "X-CUSTOM", falls back to a plain
                        // component instead of failing.
                        result = new CalendarComponent();
                    }
                    break;
            }

            // The name is assigned after construction, so even the generic fallback reports the
            // requested upper-cased name.
            result.Name = name;

            return result;
        }
    }
}
