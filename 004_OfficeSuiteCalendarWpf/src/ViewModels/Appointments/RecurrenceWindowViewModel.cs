/*
 * Backs the recurrence editing dialog, pairing an appointment's time view model with its
 * recurrence view model. While the dialog is open, changes to the start date, time or zone refill
 * the recurrence's occurrence choices. Apply validates and may move the appointment dates onto the
 * first generated occurrence before closing. Remove switches recurrence off and closes. The two
 * ShouldApply flags record which side the dialog changed, and CloseWindowEvent signals the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Calendar.Core.Adapters.ToReccurrenceCalculations;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Wpf.Enums;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Bindings;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using Prism.Commands;

namespace OfficeSuite.Calendar.Wpf.ViewModels.Appointments
{
	public class RecurrenceWindowViewModel
	{
		/// <summary>
		/// Raised to show validation messages; Validate awaits it before returning false.
		/// </summary>
		public InteractionRequest<Notification, MessageBoxResult> NotificationDialogInteraction { get; } = 
			new InteractionRequest<Notification, MessageBoxResult>();
		private readonly ILocalizationService localization;
		private readonly ILogger            logger;
		private readonly RecurrenceHelper   recurrenceHelper;
		private readonly IEventToRecurrenceFactory eventToRecurrenceFactory;

		/// <summary>
		/// Holds the three start bindings created in the constructor so they stay referenced while
		/// the dialog lives.
		/// </summary>
		private readonly IList<IBinding> timeViewModelBindings = new List<IBinding>();

		public RecurrenceWindowViewModel(bool                        canEdit, AppointmentRecurrenceViewModel recurrenceViewModel,
			AppointmentTimeViewModel            timeViewModel, ILocalizationService         localization, ILogger logger,
			RecurrenceHelper                    recurrenceHelper, IEventToRecurrenceFactory eventToRecurrenceFactory)
		{
			this.localization           = localization;
			this.logger                 = logger;
			this.recurrenceHelper       = recurrenceHelper;
			this.eventToRecurrenceFactory = eventToRecurrenceFactory;
			CanEdit                     = canEdit;
			RecurrenceViewModel              = recurrenceViewModel;
			TimeViewModel               = timeViewModel;

			// ApplyChanges is asynchronous; the command hands its task to Forget with the logger
			// rather than awaiting it.
			ApplyChangesCommand = new DelegateCommand(() => ApplyChanges().Forget(logger));
			RemoveRecurrenceCommand = new DelegateCommand(RemoveRecurrence);

			SetTimeViewModelBindings();
		}

		private void SetTimeViewModelBindings()
		{
			// Each of start date, start time and start zone refills the occurrence options from
			// the zoned start. This happens only while a start date is set, since
			// StartDateTimeZoned is read with a null-forgiving Value.
			timeViewModelBindings.Add(TimeViewModel.BindProperty(x => x.StartDate).ToCommand(_ =>
			{
				if (TimeViewModel.StartDate.HasValue)
				{
					RecurrenceViewModel.FillOccursItems(TimeViewModel.StartDateTimeZoned!.Value);
				}
			}));
			timeViewModelBindings.Add(TimeViewModel.BindProperty(x => x.StartTime).ToCommand(_ =>
			{
				if (TimeViewModel.StartDate.HasValue)
				{
					RecurrenceViewModel.FillOccursItems(TimeViewModel.StartDateTimeZoned!.Value);
				}
			}));
			timeViewModelBindings.Add(TimeViewModel.BindProperty(x => x.StartTimeZone).ToCommand(_ =>
			{
				if (TimeViewModel.StartDate.HasValue)
				{
					RecurrenceViewModel.FillOccursItems(TimeViewModel.StartDateTimeZoned!.Value);
				}
			}));
		}
		
		public bool                           CanEdit { get; }
		public AppointmentRecurrenceViewModel RecurrenceViewModel  { get; private set; }
		public AppointmentTimeViewModel       TimeViewModel   { get; }

		public event System.EventHandler? CloseWindowEvent;
		public ICommand                   RemoveRecurrenceCommand { get; }
		private void RemoveRecurrence()
		{
			// Without a recurrence both flags stay as they were and the window just closes.
			if (RecurrenceViewModel.HasRecurrence)
			{
				RecurrenceViewModel.SetRecurrenceType(AppointmentRecurrenceType.Never);
				ShouldApplyRecurrenceChanges = true;
				// Only the recurrence side is marked for applying, so the appointment times are
				// left untouched.
				ShouldApplyTimeChanges = false;
			}
			CloseWindowEvent?.Invoke(this, System.EventArgs.Empty);
		}

		public bool ShouldApplyTimeChanges { get; private set; }
		public bool ShouldApplyRecurrenceChanges { get; private set; }
		public bool ShouldApplyAnyChanges =>
			this.ShouldApplyTimeChanges || this.ShouldApplyRecurrenceChanges;
		public ICommand ApplyChangesCommand { get; }
		private async System.Threading.Tasks.Task ApplyChanges()
		{
			if (await Validate())
			{
				Calendar.Domain.RecurrencePattern? recurrencePattern;

				// Both flags are set once validation passes, even if no occurrence is generated
				// below.
				ShouldApplyTimeChanges = true;
				ShouldApplyRecurrenceChanges = true;
				if (RecurrenceViewModel.HasRecurrence)
				{
					// This first pattern uses the current dates, only to find the first generated
					// occurrence.
					recurrencePattern = recurrenceHelper.GetRecurrencePattern(TimeViewModel, RecurrenceViewModel);

					var start = eventToRecurrenceFactory.CreateRecurrence(recurrencePattern, true)?
					   .FirstOrDefault();
					
					if (start is not null)
					{
						// The first occurrence's Start is passed through FromUtc with its
						// StartTimeZone to get the new start.
						DateTime newStartDate = start.Start.FromUtc(start.StartTimeZone);
						TimeSpan eventDuration = TimeSpan.Zero;

						// Duration is EndDate minus StartDate when both are set, otherwise zero,
						// so the end lands on the new start day.
						if (TimeViewModel.EndDate != null)
						{
							if (TimeViewModel.StartDate != null)
							{
								eventDuration = TimeViewModel.EndDate.Value - TimeViewModel.StartDate.Value;
							}
						}

						// Only the date parts are written back. Example: start on the 3rd, end on
						// the 5th and first occurrence on the 10th give start 10th and end 12th.
						TimeViewModel.StartDate = newStartDate.Date;
						TimeViewModel.EndDate   = (newStartDate + eventDuration).Date;
						
						// Rebuilt because the pattern above was derived from the old start date.
						recurrencePattern = recurrenceHelper.GetRecurrencePattern(TimeViewModel, RecurrenceViewModel);

						RecurrenceViewModel.UpdatePattern(recurrencePattern, newStartDate);
					}
				}

				// If CreateRecurrence returns null or no occurrence, the dates stay as entered but
				// the window still closes with both flags set.
				CloseWindowEvent?.Invoke(this, System.EventArgs.Empty);
			}
		}

		private async System.Threading.Tasks.Task<bool> Validate()
		{
			// Time errors are reported first; recurrence end checks run only when there are none.
			var notification = TimeViewModel.GetErrorNotification();
			if (notification is not null)
			{
				await NotificationDialogInteraction.RaiseAsync(notification);
				return false;
			}

			if (RecurrenceViewModel.HasRecurrence && 
			    RecurrenceViewModel.EndsType.EnumValue == AppointmentRecurrenceEndsType.OnDate)
			{
				if (RecurrenceViewModel.RecurrenceEndsDate == null)
				{
					var invalidDataNotification = new Notification(OfficeStrings.OSM_Calendar_Appointment_InvalidData_Title,
						OfficeStrings.OSM_Calendar_EmptyOrInvalidOccurenceEndDateMessage);
					await this.NotificationDialogInteraction.RaiseAsync(invalidDataNotification);
					return false;
				}

				// Compared by date only: ending on the start day passes, while start 12th with end
				// 10th fails. A null StartDate makes the comparison false, so it passes.
				if (TimeViewModel.StartDate?.Date > RecurrenceViewModel.RecurrenceEndsDate?.Date)
				{
					var invalidDataNotification = 
						new Notification(OfficeStrings.OSM_Calendar_Appointment_InvalidData_Title,
							OfficeStrings.OSM_Calendar_InvalidReccurenceEndMessage);
					await NotificationDialogInteraction.RaiseAsync(invalidDataNotification);
					return false;
				}
			}

			return true;
		}
	}
}
