/*
 * Base for the appointment editor windows: it builds the commands that open the recurrence,
 * reminders, people and scheduling-assistant windows and copies their results back into the
 * appointment's view model. ViewModel must be set before Show, which binds it as DataContext and
 * connects its calendar-picker, save-confirmation and notification interactions to dialogs over
 * this window. Closing with unsaved edits asks Yes, No or Cancel first. After the window closes,
 * an edited but unsaved meeting sends a meeting-canceled analytic and the view model is cleaned.
 * Each mini window works on clones, so the event changes only when that window reports it can edit
 * and should apply.
 */
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Calendar.Wpf.Analytics;
using OfficeSuite.Calendar.Wpf.Models;
using OfficeSuite.Calendar.Wpf.ViewModels.Appointments;
using OfficeSuite.Calendar.Wpf.WindowServices;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.EventArguments;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Windows;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces.Appointments;
using System.Windows;
using OfficeSuite.Framework;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Wpf.Extensions;
using OfficeSuite.Organizer.Wpf.Models;
using MessageBoxResult = QuareFen.Wpf.Dialogs.MessageBoxResult;

namespace OfficeSuite.Calendar.Wpf.Windows.Appointments
{
	public abstract class AppointmentWindowBase : OfficeSuiteAsyncClosableWindow
	{
		private readonly IAppointmentEditorAnalyticsService analytics;

		/// <summary>
		/// Registers the closing prompt and creates the commands; the analytics service is used
		/// only once the window has closed.
		/// </summary>
		protected AppointmentWindowBase(ILocalizationService localizationService, ILogger logger, IAppointmentEditorAnalyticsService analytics)
		{
			this.analytics = analytics;
			WindowClosing += AppointmentWindow_OnClosing;
			LocalizationService = localizationService;
			Logger = logger;

			CreateComposeWindowCommand = new DelegateCommand(OnCreateComposeWindow)
			{
				IsActive = true,
			};
			ShowRecurrenceWindowCommand = new DelegateCommand(OnShowRecurrenceWindow);
			ShowRemindersWindowCommand = new DelegateCommand(OnShowRemindersWindow);
			ShowPeopleWindowCommand = new DelegateCommand(OnShowPeopleWindow);
			ShowSchedulingAssistantCommand = new DelegateCommand(OnShowSchedulingAssistant);
			DeleteCommand = new DelegateCommand(OnDelete);
		}

		public DelegateCommand ShowSchedulingAssistantCommand { get; }

		public DelegateCommand DeleteCommand { get; }

		public DelegateCommand ShowRecurrenceWindowCommand { get; }

		public DelegateCommand ShowRemindersWindowCommand { get; }

		public DelegateCommand ShowPeopleWindowCommand { get; }

		public DelegateCommand CreateComposeWindowCommand { get; }

		public DelegateCommand CreateEventWindowCommand { get; }

		public DelegateCommand CreateMeetingWindowCommand { get; }

		protected ILogger Logger { get; }

		protected ILocalizationService LocalizationService { get; }

		public AppointmentViewModel ViewModel { get; set; }

		/// <summary>
		/// Reads ViewModel right away, so it must be assigned first; isModal chooses ShowDialog,
		/// which returns only after the window closes, or Show, which returns at once.
		/// </summary>
		public virtual void Show(bool isModal)
		{
			DataContext = ViewModel;
			// The general page's request to pick another calendar opens the calendar picker over this window.
			ViewModel.GeneralViewModel.ShowCalendarPickerInteraction.Raised += (sender, args) =>
			{
				var calendarPicker = CommonServiceLocator.ServiceLocator.Current.GetInstance<ICalendarPickerWindowService>();
				calendarPicker.SetOwner(this);
				// The interaction's Context is cast to the calendar to preselect, and the dialog's
				// result goes back to the view model through the callback.
				args.Callback(calendarPicker.ShowDialog((CalendarIdentifier)args.Context));
			};
			// The question whether to save unsaved edits on closing asks Yes, No or Cancel in a message box over this window.
			var confirmationSaveAction = new OfficeSuite.Organizer.Wpf.Actions.ShowSimpleMessageBoxDialogAction { MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton.YesNoCancel };
			// Attaching binds the action to this window before the trigger is hooked to the view
			// model's Raised event.
			confirmationSaveAction.Attach(this);
			new Microsoft.Xaml.Behaviors.EventTrigger("Raised") { SourceObject = ViewModel.ConfirmationSaveInteraction }.Actions.Add(confirmationSaveAction);
			// Why the event cannot be saved (an end before its start) shows in a message box over this window.
			var notificationAction = new OfficeSuite.Organizer.Wpf.Actions.ShowSimpleMessageBoxDialogAction { MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton.OK };
			notificationAction.Attach(this);
			new Microsoft.Xaml.Behaviors.EventTrigger("Raised") { SourceObject = ViewModel.NotificationDialogInteraction }.Actions.Add(notificationAction);

			if (isModal)
			{
				ShowDialog();
			}
			else
			{
				Show();
			}
		}

		protected override void OnClosed(EventArgs e)
		{
			// Read before the base close runs; together with the conditions below, only an
			// editable meeting with changes left unsaved counts as canceled.
			var hasChanges = ViewModel.HasChanges;
			base.OnClosed(e);

			if (hasChanges && !ViewModel.ChangesAreSaved && ViewModel.IsMeeting && ViewModel.CanEdit)
			{
				analytics.TrySendMeetingCanceledAnalytic();
			}

			// Runs after the analytics check, which still reads the view model's state.
			ViewModel.Clean();
		}

		private async void AppointmentWindow_OnClosing(object sender, WindowClosingEventArgs args)
		{
			// Only an editable event with changes that are not yet saved prompts; in any other
			// case the close goes ahead with no question.
			if (DataContext is AppointmentViewModel viewModel && viewModel.CanEdit && !viewModel.ChangesAreSaved && viewModel.HasChanges)
			{
				var notification =
					new Notification(OfficeStrings.OSM_CalendarSaveAppointmentTitle, OfficeStrings.OSM_CalendarSaveAppointmentMessage);

				var result = await ViewModel.ConfirmationSaveInteraction.RaiseAsync(notification);
				OnSaveDialogClosed(result, args, viewModel);
			}
		}

		/// <summary>
		/// Yes runs the view model's SaveCommand, Cancel keeps the window open, and No lets it
		/// close; any other result leaves args as they were.
		/// </summary>
		private void OnSaveDialogClosed(MessageBoxResult result, WindowClosingEventArgs args, AppointmentViewModel viewModel)
		{
			if (result == MessageBoxResult.Yes)
			{
				viewModel.SaveCommand.Execute(null);
			}
			else if (result == MessageBoxResult.Cancel)
			{
				args.Cancel = true;
			}
			else if (result == MessageBoxResult.No)
			{
				args.Cancel = false;
			}
		}

		/// <summary>
		/// The recurrence, reminders and people windows open over this window on copies; the event
		/// takes their values only when the window applies its changes.
		/// </summary>
		private void OnShowRecurrenceWindow()
		{
			// Does nothing when recurrence is not allowed or the event has no recurrence view
			// model.
			if (!ViewModel.IsRecurrencyAllowed || ViewModel.RecurrenceViewModel == null)
			{
				return;
			}

			// The factory gets clones of the recurrence and times, so closing the window without
			// applying leaves the event untouched.
			var recurrence = CommonServiceLocator.ServiceLocator.Current.GetInstance<Func<bool, AppointmentRecurrenceViewModel, AppointmentTimeViewModel, RecurrenceWindowViewModel>>()(
				ViewModel.CanEdit, ViewModel.RecurrenceViewModel.Clone(), ViewModel.GeneralViewModel.TimeViewModel.Clone());
			GetMiniWindows().ShowRecurrenceWindow(recurrence);
			// Times and recurrence are applied separately, each only if the window flags that
			// part.
			if (recurrence.CanEdit && recurrence.ShouldApplyTimeChanges)
			{
				ViewModel.GeneralViewModel.TimeViewModel = recurrence.TimeViewModel;
			}

			if (recurrence.CanEdit && recurrence.ShouldApplyRecurrenceChanges)
			{
				ViewModel.ApplyRecurrence(recurrence.RecurrenceViewModel);
			}
		}

		private void OnShowRemindersWindow()
		{
			// Reminders are cloned one by one; the all-day flag is passed along with them.
			var reminders = new AppointmentRemindersViewModel(ViewModel.Reminders.Select(x => x.Clone()),
				ViewModel.GeneralViewModel.TimeViewModel.IsAllDay, ViewModel.CanEdit);
			GetMiniWindows().ShowRemindersWindow(reminders);
			if (reminders.CanEdit && reminders.ShouldApplyChanges)
			{
				// The whole reminder list is replaced, not merged.
				ViewModel.Reminders.Clear();
				ViewModel.Reminders.AddRange(reminders.AppointmentReminders);
			}
		}

		private void OnShowPeopleWindow()
		{
			// The invitee list is copied, not cloned; the organizer's account name is null when
			// there is no organizer.
			var people = CommonServiceLocator.ServiceLocator.Current.GetInstance<Func<IEnumerable<AppointmentInviteeViewModel>, string, bool, AppointmentPeopleViewModel>>()(
				ViewModel.Invitees.ToList(), ViewModel.GeneralViewModel.Organizer?.FullAccountName, ViewModel.CanEdit);
			GetMiniWindows().ShowPeopleWindow(people);
			if (people.CanEdit && people.ShouldApplyChanges)
			{
				ViewModel.Invitees.Clear();
				ViewModel.Invitees.AddRange(people.Invitees);
				// Meeting status follows the invitee count, so removing every invitee turns the
				// event back into a plain appointment.
				ViewModel.IsMeeting = ViewModel.Invitees.Count > 0;
			}
		}

		/// <summary>
		/// The scheduling assistant opens over this window on copies of the event's times and recurrence, which the
		/// event takes when the assistant applies its changes, with the assistant's attendees as its invitees.
		/// </summary>
		private void OnShowSchedulingAssistant()
		{
			// A new event, with no EventData, passes recurrence id 0; an event without recurrence
			// passes null.
			var data = new AppointmentDataViewModel(ViewModel.CanEdit, ViewModel.GeneralViewModel.Organizer, ViewModel.EventData?.RecurrenceId ?? 0,
				ViewModel.Invitees.ToList(), ViewModel.GeneralViewModel.TimeViewModel.Clone(), ViewModel.RecurrenceViewModel?.Clone(), ViewModel.GeneralViewModel.CanEditAttendees);
			var assistant = CommonServiceLocator.ServiceLocator.Current.GetInstance<Func<AppointmentDataViewModel, AppointmentSchedulingAssistantViewModel>>()(data);
			var window = new SchedulingAssistantWindow { Owner = this, DataContext = assistant };
			window.ShowDialog();
			if (assistant.CanEdit && assistant.ShouldApplyChanges)
			{
				ViewModel.GeneralViewModel.TimeViewModel = assistant.TimeViewModel;
				if (assistant.HasRecurrenceChanges)
				{
					ViewModel.ApplyRecurrence(assistant.RecurrenceViewModel);
				}

				// An invitee that the assistant kept takes its role there; an attendee it added (the organizer's own row
				// aside) becomes a new invitee, as the people window makes one.
				var invitees = ViewModel.Invitees.ToList();
				var locator = CommonServiceLocator.ServiceLocator.Current;
				ViewModel.Invitees.Clear();
				// Only TimelineAccount entries count. The organizer's own row is dropped unless it
				// was already an invitee. For example, with organizer a@x, invitee b@x and
				// attendees a@x, b@x, c@x: b keeps its object and takes its new role, c becomes a
				// new invitee, and a is left out.
				ViewModel.Invitees.AddRange(assistant.Accounts.OfType<TimelineAccount>()
					.Where(attendee => attendee.Email != data.Organizer?.Email || invitees.Any(i => i.EmailAddress.Address == attendee.Email))
					.Select(attendee =>
					{
						var invitee = invitees.FirstOrDefault(i => i.EmailAddress.Address == attendee.Email)
							?? new AppointmentInviteeViewModel(locator.GetInstance<IEmailParserService>(), locator.GetInstance<OfficeSuite.Calendar.Wpf.ServiceInterfaces.IInviteeViewModelStateManager>(),
								locator.GetInstance<OfficeSuite.Calendar.Core.ICalendarApplication>()) { EmailAddress = { Address = attendee.Email }, IsInitialEmailAdded = true };
						invitee.Role = attendee.Role;
						return invitee;
					}).ToList());
				// As in the people window, meeting status follows whether any invitee is left.
				ViewModel.IsMeeting = ViewModel.Invitees.Count > 0;
			}
		}

		/// <summary>
		/// A stored event is deleted as the calendar deletes it (asking occurrence or series, and whether to tell the
		/// attendees); the window closes. An event being created is only closed.
		/// </summary>
		private void OnDelete()
		{
			// A null EventData marks an event not yet stored, so there is nothing to delete.
			if (ViewModel.EventData != null)
			{
				var globalCommands = CommonServiceLocator.ServiceLocator.Current.GetInstance<IGlobalCommands>();
				globalCommands.DeleteEvents.Execute(ViewModel.EventData.GetDeleteEventNotification(RecurrencePreference.Choose, DeleteEventResponsePreference.Choose));
			}

			Close();
		}

		/// <summary>
		/// Sets this window as parent on each call, before the factory opens a mini window.
		/// </summary>
		private IAppointmentMiniWindowsFactoryService GetMiniWindows()
		{
			var miniWindows = CommonServiceLocator.ServiceLocator.Current.GetInstance<IAppointmentMiniWindowsFactoryService>();
			miniWindows.SetParentWindow(this);
			return miniWindows;
		}

		/// <summary>
		/// The account is null when DataContext is not an appointment view model; nothing is sent
		/// if the main window has no IMainWindowCommands resource.
		/// </summary>
		private void OnCreateComposeWindow()
		{
			Organizer.Common.Data.Account account = null;
			if (DataContext is AppointmentViewModel viewModel)
			{
				account = viewModel.GeneralViewModel.Account;
			}

			var windowCommands = Application.Current.MainWindow.Resources["WindowCommands"] as IMainWindowCommands;
			windowCommands?.NewMail.Execute(account);
		}
	}
}
