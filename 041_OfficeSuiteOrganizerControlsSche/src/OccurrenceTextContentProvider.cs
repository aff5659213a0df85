/*
 * Turns the start and end content flags of an occurrence part into the text shown there. Flags are
 * handled in a fixed order: first the month and day of the occurrence's start or end, then the
 * short time, then, for the start part, the name, location and organizer. How those last items are
 * joined depends on the container type, through Separator.
 */
using System.Text;

using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Controls.ScheduleView.Extensions;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
	internal class OccurrenceTextContentProvider
	{
		private readonly Occurrence occurrence;
		private readonly AppointmentsContainerType containerType;
		private static string separator;
		private static readonly string whitespace;

		static OccurrenceTextContentProvider()
		{
			whitespace = " ";
			separator = "; ";
		}

		/// <summary>
		/// Items after the first in the start text are joined with "; " in month views and with a
		/// new line in other views.
		/// </summary>
		private string Separator => containerType.IsMonthsView() ? separator : Environment.NewLine;

		public OccurrenceTextContentProvider(Occurrence occurrence, AppointmentsContainerType containerType)
		{
			this.occurrence = occurrence;
			this.containerType = containerType;
		}

		public string GetStartTextBlockText(OccurrenceStartPartContents startPartContents)
		{
			StringBuilder stringBuilder = new StringBuilder();

			// Uses the occurrence's own start date, not the segment's, so a continued segment
			// shows where the occurrence began.
			if (startPartContents.HasFlag(OccurrenceStartPartContents.SegmentDateContinuation))
			{
				stringBuilder.Append($"{occurrence.TimeSpan.Start.Date:MMM dd}");
			}

			if (startPartContents.HasFlag(OccurrenceStartPartContents.StartTime))
			{
				// The "t" format gives the short time pattern of the current culture.
				stringBuilder.Append($"{occurrence.TimeSpan.Start:t}");
			}

			if (startPartContents.HasFlag(OccurrenceStartPartContents.Text))
			{
				// The first of name, location and organizer that is present is appended with a
				// single space as separator, and the returned flag is kept. Once that flag is
				// true, later items use Separator instead.
				bool isSeparatorNeeded = false;

				if (!string.IsNullOrEmpty(occurrence.Name))
				{
					isSeparatorNeeded = stringBuilder.AppendIfNotEmptyWithSeparator(occurrence.Name, whitespace);
				}

				if (!string.IsNullOrEmpty(occurrence.Location))
				{
					if (!isSeparatorNeeded)
					{
						isSeparatorNeeded = stringBuilder.AppendIfNotEmptyWithSeparator(occurrence.Location, whitespace);
					}
					else
					{
						stringBuilder.AppendIfNotEmptyWithSeparator(occurrence.Location, Separator);
					}
				}

				if (occurrence.IsMeeting && !string.IsNullOrEmpty(occurrence.OrganizerName))
				{
					if (!isSeparatorNeeded)
					{
						isSeparatorNeeded = stringBuilder.AppendIfNotEmptyWithSeparator(occurrence.OrganizerName, whitespace);
					}
					else
					{
						stringBuilder.AppendIfNotEmptyWithSeparator(occurrence.OrganizerName, Separator);
					}
				}
			}

			return stringBuilder.ToString();
		}

		public string GetEndTextBlockText(OccurrenceEndPartContents endPartContents)
		{
			StringBuilder stringBuilder = new StringBuilder();

			// Mirrors the start text using the occurrence's end date and end time. The end part
			// has no name text.
			if (endPartContents.HasFlag(OccurrenceEndPartContents.SegmentDateContinuation))
			{
				stringBuilder.Append($"{occurrence.TimeSpan.End.Date:MMM dd}");
			}

			if (endPartContents.HasFlag(OccurrenceEndPartContents.EndTime))
			{
				stringBuilder.Append($"{occurrence.TimeSpan.End:t}");
			}

			return stringBuilder.ToString();
		}
	}
}
