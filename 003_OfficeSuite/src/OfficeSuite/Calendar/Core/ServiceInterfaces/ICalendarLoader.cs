/*
 * Parses an Ical.Net calendar from a string or a stream, with the stream optionally read using a
 * given encoding.
 */
using System.IO;

namespace OfficeSuite.Calendar.Core.ServiceInterfaces;

public interface ICalendarLoader
{
	Ical.Net.Calendar LoadCalendar(string iCalendarString);
	Ical.Net.Calendar LoadCalendar(Stream iCalendarStream, System.Text.Encoding encoding);
	Ical.Net.Calendar LoadCalendar(Stream iCalendarStream);
}
