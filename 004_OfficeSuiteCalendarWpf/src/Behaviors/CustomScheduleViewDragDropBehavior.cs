/*
 * Overrides schedule-view drag, drop, resize and copy so that they write to the stored calendar
 * event data. Each operation looks up the appointment's account and event dataset, rewrites dates
 * from the target slot, and hands the result to the schedule view controller to add or update. A
 * whole appointment moves its full series by one tick offset, while an occurrence changes or
 * copies a single event. Drops are first checked against recurrence end dates and confirmed for
 * meetings with invitees. Drags and resizes start only for appointments the account organizes in
 * editable folders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuareFen.Wpf.Dialogs;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.Adapters.ToReccurrenceCalculations;
using OfficeSuite.Calendar.Core.Services;
using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.ViewModels;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Organizer.Wpf.Actions;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView;
using OfficeSuite.Storage.Collections;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;
using MiraLor.Localization;

namespace OfficeSuite.Calendar.Wpf.Behaviors
{
	public partial class CustomScheduleViewDragDropBehavior : ScheduleViewDragDropBehavior
	{
		private readonly RadScheduleView scheduleView;
		private readonly ICalendarApplication calendarApplication;
		/// <summary>
		/// Shows the reschedule-meeting confirmation; its result decides whether a drop or resize
		/// goes ahead.
		/// </summary>
		private readonly InteractionRequest<Notification, RescheduleMeetingDialogResult> updateInteraction;
		private readonly InteractionRequest<Notification, MessageBoxResult> errorMessageInteraction;
		private readonly IScheduleViewController scheduleViewController;
		private readonly IEventToRecurrenceFactory eventToRecurrenceFactory;
		private readonly IOverlappingOccurrencesService overlappingOccurrencesService;
		private readonly ILocalization localization;

		public CustomScheduleViewDragDropBehavior(RadScheduleView scheduleView,
			ICalendarApplication calendarApplication,
			ILocalization localization,
			InteractionRequest<Notification, RescheduleMeetingDialogResult> updateInteraction,
			InteractionRequest<Notification, MessageBoxResult> errorMessageInteraction,
			IScheduleViewController scheduleViewController,
			IEventToRecurrenceFactory eventToRecurrenceFactory,
			IOverlappingOccurrencesService overlappingOccurrencesService)
		{
			this.scheduleView = scheduleView;
			this.calendarApplication = calendarApplication;
			this.updateInteraction = updateInteraction;
			this.errorMessageInteraction = errorMessageInteraction;
			this.scheduleViewController = scheduleViewController;
			this.eventToRecurrenceFactory = eventToRecurrenceFactory;
			this.overlappingOccurrencesService = overlappingOccurrencesService;
			this.localization = localization;
		}

		/// <summary>
		/// Refuses drops that have no source appointment collection before deferring to the base
		/// checks.
		/// </summary>
		public override bool CanDrop(DragDropState state)
		{
			if (state.SourceAppointmentsSource == null)
			{
				return false;
			}
			
			return base.CanDrop(state);
		}

		public override bool CanResize(DragDropState state)
		{
			// A null slot gives a null comparison, which is false, so this is true when at least
			// one slot has a positive duration; Resize later demands it of every slot.
			return state.DestinationSlots.Any(s => s?.Duration().Ticks > 0);
		}

		/// <summary>
		/// Counts dragged appointment and destination slot pairs that would reschedule a meeting;
		/// two such appointments on one slot count 2 and pick the plural message. With no match no
		/// dialog appears; otherwise the drop proceeds only on CreateMeeting.
		/// </summary>
		private async Task<bool> ValidateRescheduledInvitation(DragDropState state)
		{
			var isValid = true;

			var count = state.DestinationSlots
				.SelectMany(ds => state.DraggedAppointments.Where(o => IsRescheduledInvitation(GetAppointment(o), ds))).Count();
			
			if (count > 0)
			{
				Notification confirmation = null;
				if (count == 1)
				{
					confirmation = new Notification(localization.Localize("OSM_Calendar_RescheduleMeetingConfirmTitle"),
						localization.Localize("OSM_Calendar_RescheduleMeetingConfirmMessage"));
				}
				else
				{
					confirmation = new Notification(localization.Localize("OSM_Calendar_RescheduleMeetingMultipleConfirmTitle"),
						localization.Localize("OSM_Calendar_RescheduleMeetingMultipleConfirmMessage"));
				}

				var result = await updateInteraction.RaiseAsync(confirmation);
				isValid = result == RescheduleMeetingDialogResult.CreateMeeting;
			}

			return isValid;
		}

		/// <summary>
		/// Flags a slot whose start lies after its appointment's RecursUntil; a missing rule,
		/// pattern or end date makes the lifted comparison false, so single and open-ended
		/// appointments pass. A match shows an error and rejects the drop.
		/// </summary>
		private async Task<bool> ValidateRescheduledRecurrence(DragDropState state)
		{
			var isValid = true;
			
			if (state.DestinationSlots.OfType<DragDropSlot>()
				.Where(s => (s.Appointment.RecurrenceRule?.Pattern?.RecursUntil) < s.Start)
				.Any())
			{
				var confirmation = new Notification(localization.Localize("OSM_Calendar_RescheduleOccurrenceAfterEndDateOfRecurrenceTitle"),
					localization.Localize("OSM_Calendar_RescheduleOccurrenceAfterEndDateOfRecurrenceMessage"));

				await errorMessageInteraction.RaiseAsync(confirmation);
				isValid = false;
			}

			return isValid;
		}

		/// <summary>
		/// The recurrence check runs first, so its error stops the drop before any meeting
		/// confirmation is shown.
		/// </summary>
		private async Task<bool> ValidateDragDrop(DragDropState state)
		{
			var result = await ValidateRescheduledRecurrence(state);
			if (result)
			{
				result = await ValidateRescheduledInvitation(state);
			}

			return result;
		}

		/// <summary>
		/// Writes the slot's start and end into eventToChange and returns how far the new start
		/// lies from referenceEvent's start, in ticks. All-day events keep the slot ticks as they
		/// are; timed events store them after FromLocalToUtcTimeZone. Example: a converted slot
		/// start two hours after the reference start returns 72,000,000,000 ticks.
		/// </summary>
		private long SetDatesAndGetStartOffset(EventDataset dataset, Slot targetSlot, CalendarEvent eventToChange, CalendarEvent referenceEvent)
		{
			var offset = 0L;
			if (eventToChange.IsAllDay)
			{
				offset = targetSlot.Start.Ticks - referenceEvent.StartDate;
				eventToChange.StartDate = targetSlot.Start.Ticks;
				eventToChange.EndDate = targetSlot.End.Ticks;
			}
			else
			{
				offset = targetSlot.Start.FromLocalToUtcTimeZone().Ticks - referenceEvent.StartDate;
				eventToChange.StartDate = targetSlot.Start.FromLocalToUtcTimeZone().Ticks;
				eventToChange.EndDate = targetSlot.End.FromLocalToUtcTimeZone().Ticks;
			}

			return offset;
		}

		/// <summary>
		/// With a root, moves the root to the slot and shifts every child's RecurrenceId, start and
		/// end, plus each overridden recurrence id, by the same delta so exceptions keep their
		/// place relative to the series. Without a root, each child is placed on the slot by itself
		/// and the offset is ignored.
		/// </summary>
		private void ChangeRoot(EventDataset dataset, Slot targetSlot)
		{
			if (dataset.HasRoot)
			{
				var delta = SetDatesAndGetStartOffset(dataset, targetSlot, dataset.Root, dataset.Root);

				var newOverridenIds = (SingleColumnLongCollection)dataset.Root.OverridenRecurrenceIds;
				newOverridenIds = (SingleColumnLongCollection)newOverridenIds.Select(r => r + delta).ToList();
				// An empty shifted list stores null rather than an empty serialized value.
				if (newOverridenIds.Count > 0)
				{
					dataset.Root.OverridenRecurrenceIds = newOverridenIds.SerializedValue;
				}
				else
				{
					dataset.Root.OverridenRecurrenceIds = null;
				}

				foreach (var calendarEvent in dataset.Children)
				{
					calendarEvent.RecurrenceId = calendarEvent.RecurrenceId + delta;
					calendarEvent.StartDate = calendarEvent.StartDate + delta;
					calendarEvent.EndDate = calendarEvent.EndDate + delta;
				}
			}
			else
			{
				foreach (var calendarEvent in dataset.Children)
				{
					SetDatesAndGetStartOffset(dataset, targetSlot, calendarEvent, calendarEvent);
				}
			}
		}

		/// <summary>
		/// Duplicates the whole dataset as a new series: a fresh GUID component identifier, no
		/// remote id or remote version, and local version 0 on every event, then moves the copy to
		/// the slot. Nothing happens when the account or dataset is missing or empty.
		/// </summary>
		protected override void CopyAppointment(DragDropState state, Slot targetSlot, IAppointment appointment)
		{
			if (appointment is CalendarAppointment calAppointment)
			{
				if (calendarApplication.GetAccount<ICalendarAccount>(calAppointment.Account) is
					{ } account)
				{
					if (account.Events.GetEventDataset(calAppointment.ComponentIdentifier,
						    calAppointment.FolderId.GetValueOrDefault()) is
						{ } dataset &&
						dataset.Any())
					{
						var newDataset = dataset.Copy();

						var newCommponentId = Guid.NewGuid().ToString();

						foreach (var calendarEvent in newDataset)
						{
							calendarEvent.ComponentIdentifier = newCommponentId;
							calendarEvent.RemoteId = null;
							calendarEvent.RemoteVersionId = null;
							calendarEvent.LocalVersion = 0;
						}

						ChangeRoot(newDataset, targetSlot);

						scheduleViewController.AddAppointment(calAppointment.Account, newDataset);
					}
				}
			}
		}

		/// <summary>
		/// Copies only the event whose RecurrenceId matches the appointment into a standalone
		/// Single event with a new identifier, timed from the slot with the source event as
		/// reference; with no match nothing is added.
		/// </summary>
		protected override void CopyAppointment(DragDropState state, Slot targetSlot, Occurrence occurrence)
		{
			var appointment = occurrence.Appointment;
			if (appointment is CalendarAppointment calAppointment)
			{
				if (calendarApplication.GetAccount<ICalendarAccount>(calAppointment.Account) is
					{ } account)
				{
					var dataset = account.Events.GetEventDataset(calAppointment.ComponentIdentifier, calAppointment.FolderId.GetValueOrDefault());

					var calEvent = dataset.Where(c => c.RecurrenceId == calAppointment.RecurrenceId).FirstOrDefault();

					var newCommponentId = Guid.NewGuid().ToString();

					if (calEvent != null)
					{
						var newCalEvent = new CalendarEvent() ;

						dataset.CopyWithoutRecurrence(calEvent, newCalEvent);

						newCalEvent.RemoteId = null;
						newCalEvent.RemoteVersionId = null;
						newCalEvent.LocalVersion = 0;
						newCalEvent.RecurrenceType = EventRecurrenceType.Single;
						newCalEvent.ComponentIdentifier = newCommponentId;

						SetDatesAndGetStartOffset(dataset, targetSlot, newCalEvent, calEvent);

						var eventDataset = new EventDataset(new List<CalendarEvent>() { newCalEvent });

						scheduleViewController.AddAppointment(account.Account, eventDataset);
					}
				}
			}
		}

		/// <summary>
		/// Moves or resizes the whole series through ChangeRoot and saves it with
		/// SendEmailOptions.Send.
		/// </summary>
		protected override void ResizeAppointment(DragDropState state, Slot targetSlot, IAppointment appointment)
		{
			if (appointment is CalendarAppointment calAppointment)
			{
				if (calendarApplication.GetAccount<ICalendarAccount>(calAppointment.Account) is
					{ } account)
				{
					if (account.Events.GetEventDataset(calAppointment.ComponentIdentifier,
						    calAppointment.FolderId.GetValueOrDefault()) is
						{ } dataset &&
						dataset.Any())
					{
						ChangeRoot(dataset, targetSlot);

						scheduleViewController.UpdateAppointment(calAppointment.Account, dataset, SendEmailOptions.Send);
					}
				}
			}
		}

		protected override void ResizeAppointment(DragDropState state, Slot targetSlot, Occurrence occurrence)
		{
			var appointment = occurrence.Appointment;
			if (appointment is CalendarAppointment calAppointment)
			{
				if (calendarApplication.GetAccount<ICalendarAccount>(calAppointment.Account) is
				    { } account)
				{
					var dataset = account.Events.GetEventDataset(calAppointment.ComponentIdentifier, calAppointment.FolderId.GetValueOrDefault());
					var calEvent = dataset.Where(c => c.RecurrenceId == calAppointment.RecurrenceId).FirstOrDefault();

					if (calEvent != null)
					{
						var addException = false;
						// The matched event is the series master, so an occurrence is built for
						// the recurrence id computed from the occurrence's local start and marked
						// to be added as an exception.
						if (calEvent.RecurrenceType == EventRecurrenceType.Recurrence)
						{
							var id = dataset.GetRecurrenceIdFromLocalDateTime(occurrence.Start);
							calEvent = dataset.CreateOccurrence(id);

							addException = true;
						}

						var shouldUpdate = true;

						// When the account forbids overlapping occurrences, a change that
						// ContainsOverlappingOccurrences reports as overlapping is not saved.
						if (account.Settings.OverlappingOccurrencesForbidden && dataset.IsRecurrence)
						{
							shouldUpdate = !ContainsOverlappingOccurrences(dataset, calEvent, targetSlot);
						}

						if (shouldUpdate)
						{
							SetDatesAndGetStartOffset(dataset, targetSlot, calEvent, dataset.Root);

							// Keeps a second event with the same recurrence id out of the dataset
							// when an exception for that date already exists.
							var existingEvent = dataset.Where(x => x.RecurrenceId == calEvent.RecurrenceId).FirstOrDefault();

							if (addException && existingEvent == null)
							{
								dataset.AddOccurrence(calEvent);
							}

							scheduleViewController.UpdateAppointment(account.Account, dataset, SendEmailOptions.Send);
						}
					}
				}
			}
		}

		/// <summary>
		/// Dragging and resizing share one path, since both place the item on the target slot.
		/// </summary>
		protected override void DragAppointment(DragDropState state, Slot targetSlot, IAppointment appointment)
		{
			ResizeAppointment(state, targetSlot, appointment);
		}

		protected override void DragAppointment(DragDropState state, Slot targetSlot, Occurrence occurrence)
		{
			ResizeAppointment(state, targetSlot, occurrence);
		}

		protected override void AddExceptionToMaster(Occurrence occurrence, IAppointment exception)
		{
			throw new NotSupportedException("This operation is no longer supported from Telerik!");
		}

		/// <summary>
		/// After the base shift, sets RecurrenceId from the exception date with the same convention
		/// as SetDatesAndGetStartOffset: raw ticks for all-day items, converted ticks for timed
		/// ones.
		/// </summary>
		protected override void UpdateExceptionAppointment(TimeSpan delta, IExceptionOccurrence exception)
		{
			base.UpdateExceptionAppointment(delta, exception);
			if (exception.Appointment is CalendarAppointment appointment)
			{
				appointment.RecurrenceId = appointment.IsAllDayEvent ? exception.ExceptionDate.Ticks : exception.ExceptionDate.FromLocalToUtcTimeZone().Ticks;
			}
		}

		protected override IAppointment CreateExceptionAppointment(Occurrence occurrence)
		{
			throw new NotSupportedException("This operation is no longer supported from Telerik!");
		}

		/// <summary>
		/// Callers do not wait for the dialogs; base.Drop runs only after both checks pass.
		/// </summary>
		public override async void Drop(DragDropState state)
		{
			var result = await ValidateDragDrop(state);
			if (result)
			{
				base.Drop(state);
			}
		}

		public override void Resize(DragDropState state)
		{
			// Every destination slot must have a positive duration; a single zero-length slot
			// cancels the whole resize.
			var result = state.DestinationSlots.All(e => e.Duration().Ticks > 0);

			if (result)
			{
				// Drag application prompt for exceptions dialog after it completes the resize task. Therefore this condition is checked for
				// the case where only a single slot is included to avoid invalid data being saved before the exceptions dialog is opened.
				var appointment = GetAppointment(state.Appointment);

				// Blocks on the confirmation dialog; only Cancel stops the resize, whereas Drop
				// needs CreateMeeting to continue.
				var cancelUpdate = ShouldCancelUpdate(appointment, state.DestinationSlots.FirstOrDefault());

				if (cancelUpdate)
					return;

				if (scheduleView.DataContext is ScheduleViewModel viewModel)
				{
					base.Resize(state);
				}
			}
		}

		/// <summary>
		/// True when the appointment has invitees and its start or TrueEndDateTime differs from the
		/// slot; an unchanged start with the end moved 30 minutes still counts.
		/// </summary>
		private bool IsRescheduledInvitation(CalendarAppointment appointment, Slot destinationSlot)
		{
			var result = appointment.HasInvitees;
			var differentDates = appointment.Start != destinationSlot.Start || appointment.TrueEndDateTime != destinationSlot.End;
			return result && differentDates;
		}

		private bool ShouldCancelUpdate(CalendarAppointment appointment, Slot destinationSlot)
		{
			if (appointment != null && IsRescheduledInvitation(appointment, destinationSlot))
			{
				var confirmation = new Notification(localization.Localize("OSM_Calendar_RescheduleMeetingConfirmTitle"),
					localization.Localize("OSM_Calendar_RescheduleMeetingConfirmMessage"));

				var result = updateInteraction.RaiseAsync(confirmation).GetAwaiter().GetResult();
				if (result == RescheduleMeetingDialogResult.Cancel)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Every dragged calendar appointment must be organized by its account and sit in an
		/// editable folder; other items are skipped, and an empty set allows the drag because All
		/// is true on no items.
		/// </summary>
		public override bool CanStartDrag(DragDropState state)
		{
			var item = scheduleView.GetDisplayedAppointmentItems(state.Appointment).FirstOrDefault();
			return GetDraggedAppointments(state).All(a => IsOrganizer(a) && CanEditAppointment(a));
		}

		/// <summary>
		/// Resolves a calendar appointment or an occurrence's master; anything else yields null,
		/// which callers skip.
		/// </summary>
		private CalendarAppointment GetAppointment(IOccurrence appointment)
		{
			CalendarAppointment calAppointment = null;
			if (appointment is CalendarAppointment directAppointment)
			{
				calAppointment = directAppointment;
			}
			else if (appointment is Occurrence occurrence &&
			         occurrence.Appointment is CalendarAppointment calAppointmentOccurrence)
			{
				calAppointment = calAppointmentOccurrence;
			}

			return calAppointment;
		}
		
		private IEnumerable<CalendarAppointment> GetDraggedAppointments(DragDropState state)
		{
			foreach (var appointment in state.DraggedAppointments)
			{
				var calAppointment = GetAppointment(appointment);
				if (calAppointment != null)
				{
					yield return calAppointment;
				}
			}
		}

		/// <summary>
		/// Defaults to true when the account, dataset or organizer email is missing; otherwise
		/// compares the first event's organizer email with the account's mail address.
		/// </summary>
		private bool IsOrganizer(Organizer.Wpf.Data.IAppointmentData appointmentData)
		{
			//Try using the organizer email to decide when no meeting is actually available.
            var available = true;
			if (calendarApplication.GetAccount<ICalendarAccount>(appointmentData.Account) is
			    { } account && 
			    account.Events.GetEventDataset(appointmentData.ComponentIdentifier,
				    appointmentData.FolderId.GetValueOrDefault()) is { } dataSet &&
			    dataSet.Any())
			{
				var calEvent = dataSet.FirstOrDefault();
				if (!string.IsNullOrEmpty(calEvent.GetOrganizerEmail()))
				{
					var accountMail = calendarApplication.GetMailAddress(appointmentData.Account);
					available = calEvent.OrganizerEmailEquals(accountMail);
				}
			}
			
			return available;
		}

		/// <summary>
		/// Items that don't resolve to a calendar appointment skip the ownership checks; resize
		/// then continues with the dragged item selected.
		/// </summary>
		public override bool CanStartResize(DragDropState state)
		{
			var appointment = GetAppointment(state.Appointment);
			if (appointment != null)
			{
				if (!IsOrganizer(appointment) || !CanEditAppointment(appointment))
				{
					return false;
				}
			}
			SetSingleSelection(state);

			return base.CanStartResize(state);
		}

		private void SetSingleSelection(DragDropState state)
		{
			if (scheduleView.SelectedAppointments.Count > 1)
			{
				scheduleView.SelectedAppointment = scheduleView.SelectedAppointments.Last();
			}

			scheduleView.SelectedAppointment = state.Appointment;
		}

		/// <summary>
		/// Editable only when the account exists, the appointment has a FolderId, that folder is
		/// found and CanEditEvents returns true; any missing piece gives false.
		/// </summary>
		private bool CanEditAppointment(CalendarAppointment calAppointment)
		{
			var editable = false;

			if (this.calendarApplication.GetAccount<ICalendarAccount>(calAppointment.Account) is { } account)
			{
				if (calAppointment.FolderId.HasValue &&
					account.Folders.GetFolder(calAppointment.FolderId.Value) is
				    { } folder &&
				    folder.CanEditEvents())
				{
					editable = true;
				}
			}

			return editable;
		}
	}
}
