/*
 * Turns the client-side sync flags of an event dataset into a crystallized state that lists which
 * events and attendees were added, updated or removed on the client. GetCrystallizedState sorts
 * the root and each child into those groups. GetFinalCrystallizedState later adds removed
 * occurrence ids to that snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Core.DataServices;
using OfficeSuite.Calendar.Core.Sync.Data;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Calendar.Core.Sync.Services.Data
{
	internal class DatasetCrystallizationService : IDatasetCrystallizationService
	{
		private CalendarEventCrystallizedState GetEventCrystallizedState(CalendarEvent calendarEvent)
		{
			var eventStateBuilder = new CalendarEventCrystallizedStateBuilder(calendarEvent);

			if (calendarEvent.SyncFlag.HasFlag(SyncFlag.Modified) && calendarEvent.SyncFlag.HasFlag(SyncFlag.ModifiedOnClient))
				eventStateBuilder.SetHasChanges();

			// The organizer, matched by email, is skipped. New is tested before Modified and
			// Deleted, so an attendee carrying several of these flags is recorded only under the
			// first match.
			foreach (var attendee in calendarEvent.Attendees.Where(a => !a.EmailEquals(calendarEvent.GetOrganizerEmail())))
			{
				if (attendee.SyncFlag.HasFlag(SyncFlag.New) && attendee.SyncFlag.HasFlag(SyncFlag.ModifiedOnClient))
					eventStateBuilder.AddNew(attendee);
				else if (attendee.SyncFlag.HasFlag(SyncFlag.Modified) && attendee.SyncFlag.HasFlag(SyncFlag.ModifiedOnClient))
					eventStateBuilder.AddUpdated(attendee);
				else if (attendee.SyncFlag.HasFlag(SyncFlag.Deleted) && attendee.SyncFlag.HasFlag(SyncFlag.ModifiedOnClient))
					eventStateBuilder.AddRemoved(attendee);
			}

			return eventStateBuilder.Build();
		}

		public DatasetCrystallizedState GetCrystallizedState(EventDataset dataset)
		{
			if (dataset == null)
				throw new ArgumentNullException(nameof(dataset));

			var datasetCrystallizedStateBuilder = new DatasetCrystallizedStateBuilder();

			// The root state is set whenever a root exists, even when none of its flags mark a
			// client change.
			if (dataset.HasRoot)
			{
				var rootState = GetEventCrystallizedState(dataset.Root);
				datasetCrystallizedStateBuilder.SetRoot(rootState);
			}

			foreach (CalendarEvent child in dataset.Children)
			{
				// HasFlag with a combined mask needs every bit set, so this branch means
				// ModifiedOnClient and Deleted together. Deletion is tested first, so a child
				// flagged both deleted and new counts as removed. All of its attendees, organizer
				// included, are listed as removed.
				if (child.SyncFlag.HasFlag(SyncFlag.ModifiedOnClient | SyncFlag.Deleted))
				{
					var eventStateBuilder = new CalendarEventCrystallizedStateBuilder(child);
					child.Attendees.ForEach(a => eventStateBuilder.AddRemoved(a));

					datasetCrystallizedStateBuilder.AddRemoved(eventStateBuilder.Build());
				}
				else if (child.SyncFlag.HasFlag(SyncFlag.ModifiedOnClient | SyncFlag.New))
				{
					var eventStateBuilder = new CalendarEventCrystallizedStateBuilder(child);
					child.Attendees.ForEach(a => eventStateBuilder.AddNew(a));

					datasetCrystallizedStateBuilder.AddNew(eventStateBuilder.Build());
				}
				else if (child.SyncFlag.HasFlag(SyncFlag.ModifiedOnClient | SyncFlag.Modified)
					|| child.Attendees.Any(a => a.SyncFlag.HasFlag(SyncFlag.ModifiedOnClient | SyncFlag.Deleted)
						|| a.SyncFlag.HasFlag(SyncFlag.ModifiedOnClient | SyncFlag.New)
						|| a.SyncFlag.HasFlag(SyncFlag.ModifiedOnClient | SyncFlag.Modified)))
				{
					// A child reaches this branch when it, or any of its attendees, carries a
					// client-side modified, new or deleted pair. Children that match no branch are
					// left out of the dataset state.
					datasetCrystallizedStateBuilder.AddUpdated(GetEventCrystallizedState(child));
				}
			}

			return datasetCrystallizedStateBuilder.Build();
		}

		public DatasetCrystallizedState GetFinalCrystallizedState(DatasetCrystallizedState crystallizedState, IEnumerable<long> removedOccurrences)
		{
			return new DatasetCrystallizedState(crystallizedState, removedOccurrences);
		}
	}
}
