/*
 * Edits one appointment in a window: the caller supplies ViewModel, SchedulerAppointment and
 * ScheduleView, and Show binds the view model as DataContext. In the modal case the view model's
 * apply callback copies the edited values into the appointment and then commits the schedule view.
 * That copy converts start and end from the chosen time zones to local time, builds a recurrence
 * rule, and replaces the invitee and reminder lists. On closing with unsaved, uncanceled changes,
 * a save confirmation runs, and its result is written into the closing arguments' Cancel flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using MiraLor.Localization;
using GalreRex.Framework.Wpf.Prism.Dialogs;
using GalreRex.Calendar.Wpf.ViewModels;
using GalreRex.Calendar.Wpf.ViewModels.Appointments;
using GalreRex.Calendar.Wpf.Models;
using GalreRex.Windows.Wpf;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace GalreRex.Calendar.Wpf.Windows
{
	public partial class AppointmentWindow : GalreRexWindow, IScheduleViewDialogHost
	{
		/// <summary>
		/// Used only to fetch the title and message of the save confirmation.
		/// </summary>
		private readonly ILocalization localization;
		/// <summary>
		/// Raised from OnClosed once the base Window handling has run.
		/// </summary>
		public event EventHandler<WindowClosedEventArgs> Closed;

		/// <summary>
		/// Must be set before Show, which makes it the DataContext and, when modal, gives it
		/// ApplyCallback.
		/// </summary>
		public AppointmentViewModel ViewModel { get; set; }

		/// <summary>
		/// The target that ApplyChanges writes every edited value into.
		/// </summary>
		public CalendarAppointment SchedulerAppointment { get; set; }
		/// <summary>
		/// Supplies the default Owner in Show and is committed after each apply.
		/// </summary>
		public ScheduleViewBase ScheduleView { get; set; }

		public AppointmentWindow(ILocalization localization)
		{
			this.localization = localization;
			InitializeComponent();
		}

		public delegate Action ApplyChangesCallback();

		public void Show(bool isModal)
		{
			// An Owner the caller set already is kept; otherwise the nearest Window above the
			// schedule view is used.
			if (Owner == null && ScheduleView != null)
			{
				Owner = ScheduleView.ParentOfType<Window>();
			}

			DataContext = ViewModel;

			if (isModal)
			{
				// Only the modal path hands ApplyCallback to the view model; the modeless path
				// leaves ViewModel.ApplyCallback as it was.
				ViewModel.ApplyCallback = ApplyCallback;

				ShowDialog();
			}
			else
			{
				Show();
			}
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			Closed?.Invoke(this, new WindowClosedEventArgs());
		}

		private void ApplyCallback()
		{
			// Changes are written into the appointment first so that Commit sees them; Commit
			// still runs when ApplyChanges returns early.
			ApplyChanges();

			ScheduleView.Commit();
		}

		private void ApplyChanges()
		{
			// Subject is written before the null check, so a new title is kept even when
			// incomplete dates skip everything else.
			SchedulerAppointment.Subject = ViewModel.Title;

			var generalViewModel = ViewModel.GeneralViewModel;
			var recurrenceViewModel = ViewModel.RecurrenceViewModel;

			// Any missing date or time stops the copy, leaving times, flags, recurrence, invitees
			// and reminders as they were.
			if (generalViewModel.StartDate == null
				|| generalViewModel.EndDate == null
				|| generalViewModel.StartTime == null
				|| generalViewModel.EndTime == null)
			{
				return;
			}

			// The date plus the time of day gives the local clock value; an Unspecified kind lets
			// ConvertTime treat it as a time in the chosen source zone rather than rejecting a
			// Local or Utc kind.
			var startDateTime = DateTime.SpecifyKind(
				generalViewModel.StartDate.Value.Add(generalViewModel.StartTime.Value),
				DateTimeKind.Unspecified);

			var endDateTime = DateTime.SpecifyKind(
				generalViewModel.EndDate.Value.Add(generalViewModel.EndTime.Value),
				DateTimeKind.Unspecified);

			// This tests the all-day flag as chosen in this edit. IsAllDayEvent
			// is overwritten from IsAllDay only further down.
			if (generalViewModel.IsAllDay)
			{
				SchedulerAppointment.IanaStartTimeZone = null;
				SchedulerAppointment.IanaEndTimeZone = null;

				// For an all-day event the picked times are ignored and start and end are the bare
				// dates at midnight, with no time-zone conversion.
				SchedulerAppointment.Start = generalViewModel.StartDate.Value.Date;
				SchedulerAppointment.End = generalViewModel.EndDate.Value.Date;
			}
			else
			{
				// Example: 09:00 in a zone one hour ahead of local time becomes 08:00 local; the
				// zone itself is kept as an IANA id.
				SchedulerAppointment.Start = TimeZoneInfo.ConvertTime(startDateTime, generalViewModel.StartTimeZone, TimeZoneInfo.Local);
				SchedulerAppointment.IanaStartTimeZone = generalViewModel.StartTimeZone.Id.GetIanaTimeZoneFromWindowsTimeZoneId();

				SchedulerAppointment.End = TimeZoneInfo.ConvertTime(endDateTime, generalViewModel.EndTimeZone, TimeZoneInfo.Local);
				SchedulerAppointment.IanaEndTimeZone = generalViewModel.EndTimeZone.Id.GetIanaTimeZoneFromWindowsTimeZoneId();
			}

			SchedulerAppointment.IsAllDayEvent = generalViewModel.IsAllDay;
			SchedulerAppointment.Color = generalViewModel.CalendarColor;
			SchedulerAppointment.ShowAs = generalViewModel.ShowAs.EnumValue;

			SchedulerAppointment.Location = generalViewModel.Location;
			SchedulerAppointment.Body = generalViewModel.Description;

			SchedulerAppointment.Account = generalViewModel.CalendarAccount;
			SchedulerAppointment.FolderId = generalViewModel.CurrentCalendar.FolderId;

			// A rule is built only for repeating types. A one-time choice clears RecurrenceRule.
			if (recurrenceViewModel.RecurrenceType.EnumValue != Enums.AppointmentRecurrenceType.OneTime)
			{
				// Interval counts units of the frequency: Weekly with EveryValue 2 repeats every
				// second week.
				var recurrencePattern = new RecurrencePattern
				{
					Frequency = ConvertFrequency(recurrenceViewModel.RecurrenceType.EnumValue),
					Interval = recurrenceViewModel.EveryValue
				};

				// Only one end type takes effect; any other end type leaves both MaxOccurrences
				// and RecursUntil at the pattern's defaults.
				if (recurrenceViewModel.EndsType.EnumValue == Enums.AppointmentRecurrenceEndsType.After)
				{
					recurrencePattern.MaxOccurrences = recurrenceViewModel.EndsAfterOccurences;
				}

				if (recurrenceViewModel.EndsType.EnumValue == Enums.AppointmentRecurrenceEndsType.OnDate)
				{
					recurrencePattern.RecursUntil = recurrenceViewModel.RecurrenceEndsDate;
				}

				if (recurrenceViewModel.RecurrenceType.EnumValue == Enums.AppointmentRecurrenceType.Weekly)
				{
					recurrencePattern.DaysOfWeekMask = ConvertDaysOfWeekMask(recurrenceViewModel);
				}

				if (recurrenceViewModel.RecurrenceType.EnumValue == Enums.AppointmentRecurrenceType.Monthly)
				{
					var monthly = recurrenceViewModel.OccursMonthly;

					// A monthly rule is either a fixed day of the month or a weekday paired with a
					// week ordinal; a missing week number becomes -1.
					if (monthly.RecurrenceType == Enums.MonthlyRecurrenceType.DayXOfMonthEvery_YMonths)
					{
						recurrencePattern.DaysOfMonth = new[] { monthly.DayOfMonth };
					}
					else
					{
						recurrencePattern.DaysOfWeekMask = ConvertDayOfWeekToMask(monthly.DayOfWeek);
						recurrencePattern.DayOrdinal = monthly.NumberOfWeek ?? -1;
					}
				}

				if (recurrenceViewModel.RecurrenceType.EnumValue == Enums.AppointmentRecurrenceType.Yearly)
				{
					var yearly = recurrenceViewModel.OccursYearly;

					// The month is set for both yearly forms; the day is then given as a day
					// number or as a weekday with an ordinal.
					recurrencePattern.MonthOfYear = yearly.Month;

					if (yearly.RecurrenceType == Enums.YearlyRecurrenceType.DayXOfMonth)
					{
						recurrencePattern.DaysOfMonth = new[] { yearly.DayOfMonth };
					}
					else
					{
						recurrencePattern.DaysOfWeekMask = ConvertDayOfWeekToMask(yearly.DayOfWeek);
						recurrencePattern.DayOrdinal = yearly.NumberOfWeek ?? -1;
					}
				}

				SchedulerAppointment.RecurrenceRule = new RecurrenceRule(recurrencePattern);
			}
			else
			{
				SchedulerAppointment.RecurrenceRule = null;
			}

			// Both lists are rebuilt from the view models rather than merged, and only each
			// invitee's address and state carry over.
			SchedulerAppointment.Invitees =
				new ObservableCollection<AppointmentInvitee>(
					ViewModel.PeopleViewModel.Invitees
						.Select(x => new AppointmentInvitee
						{
							EmailAddress = x.EmailAddress.Address,
							State = x.State,
						}));

			SchedulerAppointment.Reminders =
				new List<ReminderModel>(
					ViewModel.RemindersViewModel.AppointmentReminders
						.Select(x => x.ToReminderModel()));
		}

		private RecurrenceDays ConvertDayOfWeekToMask(DayOfWeek monthlyDayOfWeek)
		{
			// Maps the DayOfWeek number n to the bit 2^n: Sunday, 0, gives 1 and Wednesday, 3,
			// gives 8.
			return (RecurrenceDays)Math.Pow(2, (int)monthlyDayOfWeek);
		}

		private RecurrenceDays ConvertDaysOfWeekMask(AppointmentRecurrenceViewModel recurrency)
		{
			// Reads WeeklyRecurrence indexes 0 to 6 with the same bit layout as
			// ConvertDayOfWeekToMask; flags set at 1 and 3 give 2 | 8 = 10, and no flags give 0.
			RecurrenceDays result = 0;

			for (int i = 0; i < 7; i++)
			{
				if (recurrency.WeeklyRecurrence[i])
				{
					result = result | (RecurrenceDays)Math.Pow(2, i);
				}
			}

			return result;
		}

		/// <summary>
		/// OneTime and any value not listed map to None, though ApplyChanges calls this only for
		/// repeating types.
		/// </summary>
		private RecurrenceFrequency ConvertFrequency(Enums.AppointmentRecurrenceType recurrenceType)
		{
			switch (recurrenceType)
			{
				case Enums.AppointmentRecurrenceType.Daily: return RecurrenceFrequency.Daily;
				case Enums.AppointmentRecurrenceType.Weekly: return RecurrenceFrequency.Weekly;
				case Enums.AppointmentRecurrenceType.Monthly: return RecurrenceFrequency.Monthly;
				case Enums.AppointmentRecurrenceType.Yearly: return RecurrenceFrequency.Yearly;
				default: return RecurrenceFrequency.None;
			}
		}

		private void AppointmentWindow_OnClosing(object sender, CancelEventArgs args)
		{
			// No prompt appears unless the DataContext is the view model and it has changes that
			// were not canceled; otherwise closing goes ahead.
			if (DataContext is AppointmentViewModel viewModel
				&& viewModel.HasChanges
				&& !viewModel.AreChangesCanceled)
			{
				var dialogConfirmation = new DialogConfirmation()
				{
					Title = this.localization.Localize("OSM_CalendarSaveAppointmentTitle"),
					Content = this.localization.Localize("OSM_CalendarSaveAppointmentMessage"),
				};

				// The callback receives this closing's arguments, so the user's choice is written
				// into its Cancel flag.
				viewModel.ConfirmationSaveInteraction.ShowDialog(dialogConfirmation, (c) => OnSaveDialogClosed(c, args, viewModel));
			}
		}

		private void OnSaveDialogClosed(DialogConfirmation dialogConfirmation, CancelEventArgs args, AppointmentViewModel viewModel)
		{
			switch (dialogConfirmation.ConfirmResult)
			{
				case Framework.Wpf.Prism.MessageBoxResult.Save:
					// Save keeps the window open and queues the save command on the dispatcher, so
					// it runs after this closing handling finishes.
					args.Cancel = true;
					Dispatcher.InvokeAsync(() => viewModel.SaveCommand.Execute(null));
					break;

				case Framework.Wpf.Prism.MessageBoxResult.Ok:
				// Ok and No keep the window open, Yes lets it close, and any other result leaves
				// Cancel as it was.
				case Framework.Wpf.Prism.MessageBoxResult.No:
					args.Cancel = true;
					break;

				case Framework.Wpf.Prism.MessageBoxResult.Yes:
					args.Cancel = false;
					break;
			}
		}

		private void AppointmentWindow_OnLoaded(object sender, RoutedEventArgs e)
		{
			if (DataContext is AppointmentViewModel viewModel)
			{
				// Makes this window the owner of windows opened by the calendar picker service.
				viewModel.GeneralViewModel.CalendarPickerWindowService.SetOwner(this);
			}
		}
	}
}
