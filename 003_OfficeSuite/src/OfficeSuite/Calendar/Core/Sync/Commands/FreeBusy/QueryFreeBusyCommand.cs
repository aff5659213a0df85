/*
 * Holds a UTC time window, an organizer and the attendees for a free/busy query; posting it yields
 * an IEnumerable<FreeBusy>.
 */
namespace OfficeSuite.Calendar.Core.Sync.Commands.FreeBusy
{
	using System;
	using System.Collections.Generic;

	using OfficeSuite.Calendar.Core.Data;
	using OfficeSuite.Organizer.Core.Sync.Commands;

	internal class QueryFreeBusyCommand : ICommand<IEnumerable<FreeBusy>>
	{
		/// <summary>
		/// Nothing checks that startUtc comes before endUtc, and the attendees array reference is
		/// stored rather than copied.
		/// </summary>
		public QueryFreeBusyCommand(DateTime startUtc, DateTime endUtc, string organizer, string[] attendees)
		{
			Organizer = organizer;
			this.Attendees = attendees;
			this.StartUtc = startUtc;
			this.EndUtc = endUtc;
		}

		public DateTime StartUtc { get; }
		public DateTime EndUtc { get; }
		public string Organizer { get; }
		public string[] Attendees { get; }
	}
}
