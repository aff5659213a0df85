/*
 * Parses iCalendar text into an Ical.Net calendar. The stream overloads read the whole stream into
 * a string and hand it to the string overload. The string overload logs any parse exception
 * together with the full input and returns null instead of throwing, so callers must check for
 * null.
 */
using System;
using System.IO;
using System.Text;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Framework;

namespace OfficeSuite.Calendar.Core.Services
{
	internal class CalendarLoader : ICalendarLoader
	{
		public CalendarLoader(ILogger logger)
		{
			this.logger = logger;
		}

		public Ical.Net.Calendar LoadCalendar(string iCalendarString)
		{
			Ical.Net.Calendar result;
			try
			{
				result = Ical.Net.Calendar.Load(iCalendarString);
			}
			catch (Exception ex)
			{
				this.logger.LogError(ex);
				this.logger.LogInfo($"{nameof(iCalendarString)}: {iCalendarString}");
				result = null;
			}
			return result;
		}

		public Ical.Net.Calendar LoadCalendar(Stream iCalendarStream, Encoding encoding)
		{
			Ical.Net.Calendar result;
			// Disposing the StreamReader also disposes the caller's stream.
			using (StreamReader streamReader = new StreamReader(iCalendarStream, encoding))
			{
				result = this.LoadCalendar(streamReader.ReadToEnd());
			}
			return result;
		}

		public Ical.Net.Calendar LoadCalendar(Stream iCalendarStream)
		{
			Ical.Net.Calendar result;
			// With no encoding given, StreamReader picks one from a byte order mark and otherwise
			// reads UTF-8.
			using (StreamReader streamReader = new StreamReader(iCalendarStream))
			{
				result = this.LoadCalendar(streamReader.ReadToEnd());
			}
			return result;
		}

		private readonly ILogger logger;
	}
}
