/*
 * Decides, as flag sets, which pieces of an occurrence go into the start, middle and end parts of
 * one segment. Month views treat multi-day and single-day occurrences differently. Multi-day ones
 * put name, location and organizer in the middle and times at the ends. Single-day ones put
 * everything into the start text, with an optional start time. Other views show the name in the
 * middle, plus location and organizer when present, and a recurrence image at the end. The three
 * flag sets are returned together as an OccurrenceContentConfiguration.
 */
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
	internal class OccurrencePartContentProvider
	{
		public OccurrenceContentConfiguration GetPartContent(AppointmentsContainerType containerType, Occurrence occurrence,
			bool containsStartOfOccurrence, bool containsEndOfOccurrence, bool monthViewIsFirst, bool monthViewIsLast)
		{
			OccurrenceStartPartContents startPart = OccurrenceStartPartContents.Empty;
			OccurrenceMidPartContents midPart = OccurrenceMidPartContents.Empty;
			OccurrenceEndPartContents endPart = OccurrenceEndPartContents.Empty;

			if (containerType.IsMonthsView())
			{
				// A segment that lacks the occurrence's start gets a date continuation marker, but
				// only when it is first in the month view. The end side mirrors this with
				// monthViewIsLast.
				if (!containsStartOfOccurrence)
				{
					if (monthViewIsFirst)
					{
						startPart = OccurrenceStartPartContents.SegmentDateContinuation;
					}
				}

				if (!containsEndOfOccurrence)
				{
					if (monthViewIsLast)
					{
						endPart = OccurrenceEndPartContents.SegmentDateContinuation;
					}
				}

				if (occurrence.TimeSpan.IsMultiDay)
				{
					if (!string.IsNullOrEmpty(occurrence.Name))
					{
						midPart |= OccurrenceMidPartContents.Name;
					}

					if (!string.IsNullOrEmpty(occurrence.Location))
					{
						midPart |= OccurrenceMidPartContents.Location;
					}

					if (occurrence.IsMeeting && !string.IsNullOrEmpty(occurrence.OrganizerName))
					{
						midPart |= OccurrenceMidPartContents.Organizer;
					}

					if (!occurrence.AllDayEvent)
					{
						// Plain assignment is used here, but the start time and the continuation
						// marker never compete, since the marker is set only when the segment
						// lacks the start.
						if (containsStartOfOccurrence)
						{
							startPart = OccurrenceStartPartContents.StartTime;
						}

						if (containsEndOfOccurrence)
						{
							endPart = OccurrenceEndPartContents.EndTime;
						}
					}

					// Within month-type containers, the recurrence image is added to the middle
					// only for DaysViewHeader.
					if (occurrence.IsPartOfRecurrence && containerType == AppointmentsContainerType.DaysViewHeader)
					{
						midPart |= OccurrenceMidPartContents.Image;
					}
				}
				else
				{
					// For example, a timed single-day occurrence whose segment is not a
					// continuation gets Text | StartTime. If it recurs, its end part becomes
					// Image.
					startPart |= OccurrenceStartPartContents.Text;

					if (!occurrence.AllDayEvent && !startPart.HasFlag(OccurrenceStartPartContents.SegmentDateContinuation))
					{
						startPart |= OccurrenceStartPartContents.StartTime;
					}

					if (occurrence.IsPartOfRecurrence)
					{
						endPart |= OccurrenceEndPartContents.Image;
					}
				}
			}
			else
			{
				startPart = OccurrenceStartPartContents.Empty;
				// The name flag is set even when the name is empty, unlike location and organizer.
				midPart = OccurrenceMidPartContents.Name;

				if (!string.IsNullOrEmpty(occurrence.Location))
				{
					midPart |= OccurrenceMidPartContents.Location;
				}

				if (occurrence.IsMeeting && !string.IsNullOrEmpty(occurrence.OrganizerName))
				{
					midPart |= OccurrenceMidPartContents.Organizer;
				}

				if (occurrence.IsPartOfRecurrence)
				{
					endPart = OccurrenceEndPartContents.Image;
				}
			}

			return new OccurrenceContentConfiguration(startPart, midPart, endPart);
		}
	}
}
