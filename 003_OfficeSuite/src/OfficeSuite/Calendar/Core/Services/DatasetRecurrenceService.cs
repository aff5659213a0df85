/*
 * Answers recurrence questions about event datasets. The factory turns each dataset into either a
 * recurring pattern or an explicit list of occurrences, and the recurrence service is then asked
 * for conflicts using whichever form was returned. RecurrenceBelongsTo probes the series at a
 * single instant, and TryCreateException relies on it before building an overridden child from the
 * root. TryGetConflicts first drops candidate datasets whose times of day cannot overlap the
 * invitation's, then runs the full conflict calculation on those that remain and stops once enough
 * conflicts are collected.
 */
using NodaTime;
using OfficeSuite.Calendar.Core.Adapters.ToReccurrenceCalculations;
using OfficeSuite.Calendar.Core.Data;
using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.RecurrenceCalculations;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;

namespace OfficeSuite.Calendar.Core.Services
{
	public class DatasetRecurrenceService : IDatasetRecurrenceService
	{
		public DatasetRecurrenceService(IRecurrenceService recurrenceService, IEventToRecurrenceFactory eventToRecurrenceFactory, IDatasetProvider datasetProvider, ICalendarAccountSettings calendarAccountSettings)
		{
			this.recurrenceService = recurrenceService;
			this.eventToRecurrenceFactory = eventToRecurrenceFactory;
			this.datasetProvider = datasetProvider;
			this.calendarAccountSettings = calendarAccountSettings;
		}

		/// <summary>
		/// Uses the pattern when the factory returns one and the occurrence list otherwise, and
		/// returns true if the service reports any conflict in the probe window.
		/// </summary>
		public bool RecurrenceBelongsTo(EventDataset dataset, long recurrenceId)
		{
			bool belongsTo = false;
			ValueTuple<IEnumerable<Occurrence2>, RecurringPattern> occurrencesAndPattern = this.eventToRecurrenceFactory.CreateOccurrences(dataset);
			IEnumerable<Occurrence2> occurrences = occurrencesAndPattern.Item1;
			RecurringPattern pattern = occurrencesAndPattern.Item2;
			DateTime2 windowStart = new DateTime2(recurrenceId);
			// The window is one millisecond wide, so only occurrences covering the instant named
			// by recurrenceId can produce a conflict.
			DateTime2 windowEnd = windowStart + TimeSpan.FromMilliseconds(1.0);
			if (pattern != null)
			{
				belongsTo = this.recurrenceService.GetConflicts(pattern, windowStart, windowEnd).Any<Conflict>();
			}
			else
			{
				belongsTo = this.recurrenceService.GetConflicts(occurrences, windowStart, windowEnd).Any<Conflict>();
			}
			return belongsTo;
		}

		/// <summary>
		/// Returns false with exception left null when recurrenceId is not part of the series;
		/// otherwise it returns an overridden copy of the root moved to that occurrence.
		/// </summary>
		public bool TryCreateException(EventDataset dataset, long recurrenceId, out CalendarEvent exception)
		{
			exception = null;
			bool result = this.RecurrenceBelongsTo(dataset, recurrenceId);
			if (result)
			{
				exception = new CalendarEvent();
				dataset.CopyWithoutRecurrence(dataset.Root, exception);
				// When children get their own remote identity, the root's remote id and version
				// are cleared from the copy.
				if (!this.calendarAccountSettings.RecurrenceChildrenHasSameRemoteIdAsRoot)
				{
					exception.RemoteId = null;
					exception.RemoteVersionId = null;
				}
				exception.RecurrenceId = recurrenceId;
				exception.RecurrenceType = EventRecurrenceType.Overridden;
				// The duration is taken before StartDate moves and then reapplied; for example, a
				// root of 09:00–10:00 with a recurrenceId at 14:00 on a later day becomes
				// 14:00–15:00 on that day.
				long duration = exception.EndDate - exception.StartDate;
				exception.StartDate = recurrenceId;
				// Timed exceptions get UTC for their start, end and recurrence id zones, while
				// all-day ones keep the zones copied from the root.
				if (!exception.IsAllDay)
				{
					exception.StartDateTimeZoneId = "UTC";
					exception.EndDateTimeZoneId = "UTC";
					exception.RecurrenceIdTimeZoneId = "UTC";
				}
				exception.EndDate = recurrenceId + duration;
			}
			return result;
		}

		/// <summary>
		/// Returns true for an empty invitation, when no conflicts are found, or when the
		/// invitation is a recurrence with fewer than maxConflicts conflicts. It returns false
		/// otherwise, including when the first invitation event is null; conflicts is never null.
		/// </summary>
		public bool TryGetConflicts(EventDataset invitationDataset, IEnumerable<EventDataset> datasets, int maxConflicts, out List<EventConflict> conflicts)
		{
			bool result = false;
			conflicts = new List<EventConflict>();
			if (!invitationDataset.Any<CalendarEvent>())
			{
				return true;
			}
			CalendarEvent calendarEvent = invitationDataset.FirstOrDefault<CalendarEvent>();
			if (calendarEvent != null)
			{
				bool prefilterByTimeOfDay = true;
				EventDataset storedDataset = this.datasetProvider.GetByComponentIdAndFolder(calendarEvent.ComponentIdentifier, calendarEvent.FolderId);
				// For an invitation to a single occurrence, the zones come from the stored series
				// root; if no stored root exists, the time-of-day prefilter is skipped.
				if (calendarEvent.RecurrenceId != 0L)
				{
					if (storedDataset?.Root != null)
					{
						calendarEvent = storedDataset.Root;
					}
					else
					{
						prefilterByTimeOfDay = false;
					}
				}
				DateTimeZone invitationStartTimeZone = calendarEvent.StartDateTimeZoneId.GetDateTimeZoneFromId();
				DateTimeZone invitationEndTimeZone = invitationStartTimeZone;
				if (calendarEvent.StartDateTimeZoneId != calendarEvent.EndDateTimeZoneId)
				{
					invitationEndTimeZone = calendarEvent.EndDateTimeZoneId.GetDateTimeZoneFromId();
				}
				// Captures each invitation event's start and end time of day, the UTC offsets at
				// those instants, its duration and its all-day flag. The offsets are computed per
				// event, so occurrences on either side of a daylight-saving change get different
				// offsets.
				var startTimes = invitationDataset.Select(delegate(CalendarEvent e)
				{
					long startOffset = invitationStartTimeZone.GetUtcOffsetTicks(e.StartDate);
					long endOffset = invitationEndTimeZone.GetUtcOffsetTicks(e.EndDate);
					return new
					{
						Start = e.StartDateTime.TimeOfDay,
						StartOffset = startOffset,
						End = e.EndDateTime.TimeOfDay,
						EndOffset = endOffset,
						Duration = e.EndDateTime - e.StartDateTime,
						IsAllDay = e.IsAllDay
					};
				}).ToList();
				// Candidates exclude datasets flagged as exceptions and the invitation's own
				// series, matched by component identifier.
				IEnumerable<EventDataset> datasetsToProcess = datasets.Where(delegate(EventDataset d)
				{
					return !d.HasSyncFlag(SyncFlag.Exception);
				}).Where(delegate(EventDataset d)
				{
					return d.ComponentIdentifier != invitationDataset.ComponentIdentifier;
				});
				if (prefilterByTimeOfDay)
				{
					// A candidate is kept if any of its events is all-day or could overlap any
					// invitation event by time of day; ToList evaluates this filter once.
					datasetsToProcess = (from dataset in datasetsToProcess
					where dataset.Any((CalendarEvent e) => e.IsAllDay || startTimes.Any(startTime =>
					{
						string eventStartTimeZoneId = e.StartDateTimeZoneId;
						string eventEndTimeZoneId = e.EndDateTimeZoneId;
						// Events with no zone or a UTC zone borrow the root's zone ids, which
						// covers the UTC-zoned exceptions that TryCreateException produces.
						if (eventStartTimeZoneId == null || eventStartTimeZoneId == "UTC")
						{
							CalendarEvent root = dataset.Root;
							if (root != null)
							{
								eventStartTimeZoneId = root.StartDateTimeZoneId;
								eventEndTimeZoneId = dataset.Root.EndDateTimeZoneId;
							}
						}
						DateTimeZone eventStartTimeZone = eventStartTimeZoneId.GetDateTimeZoneFromId();
						DateTimeZone eventEndTimeZone = eventStartTimeZone;
						if (eventStartTimeZoneId != eventEndTimeZoneId)
						{
							eventEndTimeZone = eventEndTimeZoneId.GetDateTimeZoneFromId();
						}
						long eventStartOffset = eventStartTimeZone.GetUtcOffsetTicks(e.StartDate);
						long eventEndOffset = eventEndTimeZone.GetUtcOffsetTicks(e.EndDate);
						// Each shift is the candidate's offset minus the invitation's offset. For
						// example, offsets of +2h and +1h give a +1h shift, so a candidate at
						// 10:00–11:00 is compared as 11:00–12:00.
						TimeSpan startShift = TimeSpan.FromTicks(eventStartOffset - startTime.StartOffset);
						TimeSpan endShift = TimeSpan.FromTicks(eventEndOffset - startTime.EndOffset);
						TimeSpan shiftedStart = e.StartDateTime.TimeOfDay.Add(startShift);
						TimeSpan shiftedEnd = e.EndDateTime.TimeOfDay.Add(endShift);
						// Ranges lasting a day or more, or crossing midnight on either side, are
						// always kept for the full check.
						if (e.EndDateTime - e.StartDateTime >= TimeSpan.FromDays(1) || startTime.Duration >= TimeSpan.FromDays(1)
							|| shiftedStart < TimeSpan.Zero || shiftedEnd > TimeSpan.FromDays(1) || shiftedEnd <= shiftedStart || startTime.End <= startTime.Start)
						{
							return true;
						}
						// Strict comparisons, so back-to-back times do not overlap.
						return shiftedStart < startTime.End && shiftedEnd > startTime.Start;
					}))
					select dataset).ToList<EventDataset>();
				}
				// The invitation is expanded once, and each candidate is expanded inside the loop.
				// The four pattern and occurrence combinations then select the matching
				// GetConflicts overload.
				ValueTuple<IEnumerable<Occurrence2>, RecurringPattern> invitationOccurrencesAndPattern = this.eventToRecurrenceFactory.CreateOccurrences(invitationDataset);
				IEnumerable<Occurrence2> invitationOccurrences = invitationOccurrencesAndPattern.Item1;
				RecurringPattern invitationPattern = invitationOccurrencesAndPattern.Item2;
				List<EventConflict> foundConflicts = new List<EventConflict>();
				foreach (EventDataset otherDataset in datasetsToProcess)
				{
					ValueTuple<IEnumerable<Occurrence2>, RecurringPattern> otherOccurrencesAndPattern = this.eventToRecurrenceFactory.CreateOccurrences(otherDataset);
					IEnumerable<Occurrence2> otherOccurrences = otherOccurrencesAndPattern.Item1;
					RecurringPattern otherPattern = otherOccurrencesAndPattern.Item2;
					IEnumerable<Conflict> datasetConflicts;
					if (invitationPattern != null)
					{
						if (otherPattern != null)
						{
							datasetConflicts = this.recurrenceService.GetConflicts(invitationPattern, otherPattern);
						}
						else
						{
							datasetConflicts = this.recurrenceService.GetConflicts(invitationPattern, otherOccurrences);
						}
					}
					else if (otherPattern != null)
					{
						datasetConflicts = this.recurrenceService.GetConflicts(invitationOccurrences, otherPattern);
					}
					else
					{
						datasetConflicts = this.recurrenceService.GetConflicts(invitationOccurrences, otherOccurrences);
					}
					// At most maxConflicts are taken from each dataset. Because the limit is
					// checked only after AddRange, the total can exceed it; with maxConflicts 3,
					// adding 2 and then 3 leaves 5.
					IEnumerable<EventConflict> eventConflicts = from c in datasetConflicts.Take(maxConflicts)
					select new EventConflict
					{
						ReservationRequestDate = (DateTime)c.Occurrence1StartTime,
						IsReservationRequestAllDay = (invitationDataset.FirstOrDefault<CalendarEvent>() != null && invitationDataset.FirstOrDefault<CalendarEvent>().IsAllDay),
						ConflictingDataset = otherDataset,
						ConflictingReservationDate = (DateTime)c.Occurrence2StartTime,
						IsConflictingReservationAllDay = (otherDataset.FirstOrDefault<CalendarEvent>() != null && otherDataset.FirstOrDefault<CalendarEvent>().IsAllDay)
					};
					foundConflicts.AddRange(eventConflicts);
					if (foundConflicts.Count >= maxConflicts)
					{
						break;
					}
				}
				conflicts = foundConflicts;
				// Conflicts are ordered by the conflicting event's start, not by the invitation's.
				conflicts.Sort((EventConflict e1, EventConflict e2) => e1.ConflictingReservationDate.CompareTo(e2.ConflictingReservationDate));
				// For example, with maxConflicts 5, a recurring invitation with 2 conflicts
				// returns true, while a single invitation with 1 conflict returns false.
				if (conflicts.Count == 0)
				{
					result = true;
				}
				else if (invitationDataset.IsRecurrence && conflicts.Count < maxConflicts)
				{
					result = true;
				}
				else
				{
					result = false;
				}
			}
			return result;
		}

		private readonly IRecurrenceService recurrenceService;

		private readonly IEventToRecurrenceFactory eventToRecurrenceFactory;

		private readonly IDatasetProvider datasetProvider;

		private readonly ICalendarAccountSettings calendarAccountSettings;
	}
}
