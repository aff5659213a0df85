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
		/// Tests whether an occurrence starts at recurrenceId by querying a one-millisecond window;
		/// the pattern is used when present, otherwise the explicit occurrence list.
		/// </summary>
		public bool RecurrenceBelongsTo(EventDataset dataset, long recurrenceId)
		{
			bool flag = false;
			ValueTuple<IEnumerable<Occurrence2>, RecurringPattern> valueTuple = this.eventToRecurrenceFactory.CreateOccurrences(dataset);
			IEnumerable<Occurrence2> item = valueTuple.Item1;
			RecurringPattern item2 = valueTuple.Item2;
			DateTime2 dateTime = new DateTime2(recurrenceId);
			DateTime2 dateTime2 = dateTime + TimeSpan.FromMilliseconds(1.0);
			if (item2 != null)
			{
				flag = this.recurrenceService.GetConflicts(item2, dateTime, dateTime2).Any<Conflict>();
			}
			else
			{
				flag = this.recurrenceService.GetConflicts(item, dateTime, dateTime2).Any<Conflict>();
			}
			return flag;
		}

		/// <summary>
		/// Builds an exception copied from the root without recurrence data; false and a null
		/// exception when recurrenceId is not in the series.
		/// </summary>
		public bool TryCreateException(EventDataset dataset, long recurrenceId, out CalendarEvent exception)
		{
			exception = null;
			bool result = this.RecurrenceBelongsTo(dataset, recurrenceId);
			if (result)
			{
				exception = new CalendarEvent();
				dataset.CopyWithoutRecurrence(dataset.Root, exception);
				// Remote identifiers are cleared unless the account expects children to share the
				// root's remote id.
				if (!this.calendarAccountSettings.RecurrenceChildrenHasSameRemoteIdAsRoot)
				{
					exception.RemoteId = null;
					exception.RemoteVersionId = null;
				}
				exception.RecurrenceId = recurrenceId;
				exception.RecurrenceType = EventRecurrenceType.Overridden;
				// Duration is taken before StartDate moves, so the length is kept: a 3600000 tick
				// span starting at recurrenceId X ends at X + 3600000.
				long duration = exception.EndDate - exception.StartDate;
				exception.StartDate = recurrenceId;
				// Timed exceptions are pinned to UTC because recurrenceId is an absolute instant;
				// all-day events keep their zones.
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
		/// Returns true when the invitation can be accepted: no conflicts, or a recurring
		/// invitation with fewer than maxConflicts. An empty invitation is true with no conflicts;
		/// a null first event leaves false.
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
				bool flag = true;
				EventDataset byComponentIdAndFolder = this.datasetProvider.GetByComponentIdAndFolder(calendarEvent.ComponentIdentifier, calendarEvent.FolderId);
				// For an occurrence of a series, the stored root supplies the time zones; with no
				// root the time-of-day prefilter is skipped.
				if (calendarEvent.RecurrenceId != 0L)
				{
					if (byComponentIdAndFolder?.Root != null)
					{
						calendarEvent = byComponentIdAndFolder.Root;
					}
					else
					{
						flag = false;
					}
				}
				DateTimeZone invitationStartTimeZone = calendarEvent.StartDateTimeZoneId.GetDateTimeZoneFromId();
				DateTimeZone invitationEndTimeZone = invitationStartTimeZone;
				if (calendarEvent.StartDateTimeZoneId != calendarEvent.EndDateTimeZoneId)
				{
					invitationEndTimeZone = calendarEvent.EndDateTimeZoneId.GetDateTimeZoneFromId();
				}
				// Captures each invitation event's time of day and UTC offsets for the cheap
				// prefilter below.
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
				// Exception datasets and the invitation's own component are never compared.
				IEnumerable<EventDataset> datasetsToProcess = datasets.Where(delegate(EventDataset d)
				{
					return !d.HasSyncFlag(SyncFlag.Exception);
				}).Where(delegate(EventDataset d)
				{
					return d.ComponentIdentifier != invitationDataset.ComponentIdentifier;
				});
				if (flag)
				{
					// Keeps datasets with an all-day event or an event whose time of day overlaps
					// an invitation event after offsetting zones; dates are not compared here, and
					// the full check follows.
					datasetsToProcess = (from dataset in datasetsToProcess
					where dataset.Any((CalendarEvent e) => e.IsAllDay || startTimes.Any(startTime =>
					{
						string text = e.StartDateTimeZoneId;
						string text2 = e.EndDateTimeZoneId;
						// Events stored in UTC or without a zone borrow the root's zones so the
						// offset reflects local wall time.
						if (text == null || text == "UTC")
						{
							CalendarEvent root = dataset.Root;
							if (root != null)
							{
								text = root.StartDateTimeZoneId;
								text2 = dataset.Root.EndDateTimeZoneId;
							}
						}
						DateTimeZone dateTimeZone = text.GetDateTimeZoneFromId();
						DateTimeZone dateTimeZone2 = dateTimeZone;
						if (text != text2)
						{
							dateTimeZone2 = text2.GetDateTimeZoneFromId();
						}
						long utcOffsetTicks = dateTimeZone.GetUtcOffsetTicks(e.StartDate);
						long utcOffsetTicks2 = dateTimeZone2.GetUtcOffsetTicks(e.EndDate);
						// Shifts the event's clock time into the invitation's zone; e.g. offsets
						// +2h versus +1h move 10:00 to 11:00.
						TimeSpan timeSpan = TimeSpan.FromTicks(utcOffsetTicks - startTime.StartOffset);
						TimeSpan timeSpan2 = TimeSpan.FromTicks(utcOffsetTicks2 - startTime.EndOffset);
						TimeSpan timeSpan3 = e.StartDateTime.TimeOfDay.Add(timeSpan);
						TimeSpan timeSpan4 = e.EndDateTime.TimeOfDay.Add(timeSpan2);
						// Ranges lasting a day or more, or crossing midnight on either side, are
						// always kept for the full check.
						if (e.EndDateTime - e.StartDateTime >= TimeSpan.FromDays(1) || startTime.Duration >= TimeSpan.FromDays(1)
							|| timeSpan3 < TimeSpan.Zero || timeSpan4 > TimeSpan.FromDays(1) || timeSpan4 <= timeSpan3 || startTime.End <= startTime.Start)
						{
							return true;
						}
						// Strict comparisons, so back-to-back times do not overlap.
						return timeSpan3 < startTime.End && timeSpan4 > startTime.Start;
					}))
					select dataset).ToList<EventDataset>();
				}
				ValueTuple<IEnumerable<Occurrence2>, RecurringPattern> valueTuple = this.eventToRecurrenceFactory.CreateOccurrences(invitationDataset);
				IEnumerable<Occurrence2> item = valueTuple.Item1;
				RecurringPattern item2 = valueTuple.Item2;
				List<EventConflict> list = new List<EventConflict>();
				foreach (EventDataset dataset2 in datasetsToProcess)
				{
					ValueTuple<IEnumerable<Occurrence2>, RecurringPattern> valueTuple2 = this.eventToRecurrenceFactory.CreateOccurrences(dataset2);
					IEnumerable<Occurrence2> item3 = valueTuple2.Item1;
					RecurringPattern item4 = valueTuple2.Item2;
					IEnumerable<Conflict> enumerable;
					// Chooses the overload by whether each side has a pattern or only explicit
					// occurrences.
					if (item2 != null)
					{
						if (item4 != null)
						{
							enumerable = this.recurrenceService.GetConflicts(item2, item4);
						}
						else
						{
							enumerable = this.recurrenceService.GetConflicts(item2, item3);
						}
					}
					else if (item4 != null)
					{
						enumerable = this.recurrenceService.GetConflicts(item, item4);
					}
					else
					{
						enumerable = this.recurrenceService.GetConflicts(item, item3);
					}
					IEnumerable<EventConflict> collection = from c in enumerable.Take(maxConflicts)
					select new EventConflict
					{
						ReservationRequestDate = (DateTime)c.Occurrence1StartTime,
						IsReservationRequestAllDay = (invitationDataset.FirstOrDefault<CalendarEvent>() != null && invitationDataset.FirstOrDefault<CalendarEvent>().IsAllDay),
						ConflictingDataset = dataset2,
						ConflictingReservationDate = (DateTime)c.Occurrence2StartTime,
						IsConflictingReservationAllDay = (dataset2.FirstOrDefault<CalendarEvent>() != null && dataset2.FirstOrDefault<CalendarEvent>().IsAllDay)
					};
					list.AddRange(collection);
					// Each dataset adds up to maxConflicts, so the list can reach nearly twice
					// that before the loop stops.
					if (list.Count >= maxConflicts)
					{
						break;
					}
				}
				conflicts = list;
				// Sorted by conflicting date only after collection, so which conflicts are kept
				// depends on dataset order.
				conflicts.Sort((EventConflict e1, EventConflict e2) => e1.ConflictingReservationDate.CompareTo(e2.ConflictingReservationDate));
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
