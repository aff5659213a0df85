namespace OfficeSuite.Calendar.Wpf.ViewModels.Appointments
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
    using OfficeSuite.Calendar.Wpf.Services;
    using OfficeSuite.Framework;
    using OfficeSuite.Organizer.Common;
    using OfficeSuite.Organizer.Core.Services;
    using Prism.Commands;
    using Prism.Mvvm;
    using QuareFen.Wpf.InteractionRequest;
    using MessageBoxResult = QuareFen.Wpf.Dialogs.MessageBoxResult;

    /// <summary>
    /// The event editor: the general fields, recurrence, invitees and reminders of one event. Saving
    /// checks the times first; a valid event is written onto its calendar event and stored through
    /// the state service that its factory hands it.
    /// </summary>
    public class AppointmentViewModel : BindableBase
    {
        private readonly IAppointmentViewModelStateService stateService;
        private readonly ILogger logger;
        private readonly IOnlineMeetingService onlineMeetingService;
        private AppointmentRecurrenceViewModel recurrenceViewModel;
        private AppointmentRecurrenceViewModel initialRecurrenceViewModel;
        private bool isMeeting;
        private bool changesAreSaved;

        public AppointmentViewModel(IAppointmentViewModelStateService stateService, AppointmentGeneralViewModel generalViewModel, ILogger logger,
            IOnlineMeetingService onlineMeetingService = null)
        {
            this.stateService = stateService;
            this.logger = logger;
            this.onlineMeetingService = onlineMeetingService;
            this.GeneralViewModel = generalViewModel;
            this.SaveCommand = new DelegateCommand(() => this.SaveAsync().Forget(logger));
            this.ToggleIsMeetingCommand = new DelegateCommand(() => this.IsMeeting = !this.IsMeeting);
        }

        public AppointmentGeneralViewModel GeneralViewModel { get; }

        /// <summary>
        /// Setting it also keeps a copy, against which the save tells whether the recurrence changed.
        /// </summary>
        public AppointmentRecurrenceViewModel RecurrenceViewModel
        {
            get => this.recurrenceViewModel;
            set
            {
                this.initialRecurrenceViewModel = value?.Clone();
                this.SetProperty(ref this.recurrenceViewModel, value);
            }
        }

        /// <summary>
        /// Takes the recurrence that the recurrence window applied; the copy that the save compares against stays.
        /// </summary>
        public void ApplyRecurrence(AppointmentRecurrenceViewModel value) => this.SetProperty(ref this.recurrenceViewModel, value, nameof(this.RecurrenceViewModel));

        public ObservableCollection<AppointmentInviteeViewModel> Invitees { get; } = new ObservableCollection<AppointmentInviteeViewModel>();

        public ObservableCollection<AppointmentReminderViewModel> Reminders { get; } = new ObservableCollection<AppointmentReminderViewModel>();

        /// <summary>
        /// Asks whether to save unsaved edits when the window closes.
        /// </summary>
        public InteractionRequest<Notification, MessageBoxResult> ConfirmationSaveInteraction { get; } = new InteractionRequest<Notification, MessageBoxResult>();

        /// <summary>
        /// Shows why the event cannot be saved.
        /// </summary>
        public InteractionRequest<Notification, MessageBoxResult> NotificationDialogInteraction { get; } = new InteractionRequest<Notification, MessageBoxResult>();

        public ICommand SaveCommand { get; }

        /// <summary>
        /// Turns the event into a meeting with invitees, or a meeting back into an event.
        /// </summary>
        public ICommand ToggleIsMeetingCommand { get; }

        /// <summary>
        /// Set for an event created as an online meeting.
        /// </summary>
        public bool InitializeOnlineMeeting { get; set; }

        /// <summary>
        /// False for an occurrence of a series: only the series' root edits the recurrence.
        /// </summary>
        public bool IsRecurrencyAllowed { get; set; } = true;

        /// <summary>
        /// False for a viewer of an event that the user does not organize.
        /// </summary>
        public bool CanEdit { get; set; } = true;

        /// <summary>
        /// True for an event being created, false for one loaded from the store.
        /// </summary>
        public bool IsNew { get; set; }

        /// <summary>
        /// The stored event (its series' id and the occurrence's recurrence id) that the window deletes; null for an
        /// event being created.
        /// </summary>
        public OfficeSuite.Organizer.Wpf.Models.Notifications.EventNotificationData EventData { get; set; }

        public bool IsMeeting
        {
            get => this.isMeeting;
            set => this.SetProperty(ref this.isMeeting, value);
        }

        public bool ChangesAreSaved
        {
            get => this.changesAreSaved;
            private set => this.SetProperty(ref this.changesAreSaved, value);
        }

        public bool HasChanges => this.GeneralViewModel.HasChanges || this.HasRecurrenceChanges || this.Invitees.Any(x => x.HasChanges);

        private bool HasRecurrenceChanges => this.recurrenceViewModel != null && !this.recurrenceViewModel.Equals(this.initialRecurrenceViewModel);

        /// <summary>
        /// Drops the edited parts once the window has closed.
        /// </summary>
        public void Clean()
        {
            this.Invitees.Clear();
            this.Reminders.Clear();
            this.RecurrenceViewModel = null;
        }

        /// <summary>
        /// Times that are missing or end before they start are shown and nothing is saved. A
        /// meeting mails its invitees; a stored event whose times or recurrence moved is saved as
        /// rescheduled.
        /// </summary>
        private async Task SaveAsync()
        {
            var notification = this.GeneralViewModel.TimeViewModel.GetErrorNotification();
            if (notification != null)
            {
                await this.NotificationDialogInteraction.RaiseAsync(notification);
                return;
            }

            if (this.InitializeOnlineMeeting && !this.GeneralViewModel.IsOnlineMeeting)
            {
                await this.CreateOnlineMeetingAsync();
            }

            var hasRecurrenceChanges = this.HasRecurrenceChanges;
            var isRescheduling = !this.IsNew && (this.GeneralViewModel.TimeViewModel.HasChanges ||
                (hasRecurrenceChanges && !this.recurrenceViewModel.ReschedulingPropertiesEqual(this.initialRecurrenceViewModel)));

            this.stateService.ApplyState(this.GeneralViewModel, hasRecurrenceChanges, this.recurrenceViewModel,
                this.Invitees.ToList(), this.Reminders.ToList(), isRescheduling);
            this.stateService.SaveState(this.GeneralViewModel.Account,
                this.IsMeeting ? SendEmailOptions.SendEmail : SendEmailOptions.DontSend);

            this.ChangesAreSaved = true;
        }

        /// <summary>
        /// An event created as an online meeting gets its meeting from the online meeting service when it is first
        /// saved, and keeps its join link; a meeting that cannot be created is logged and the event saved without it.
        /// </summary>
        private async Task CreateOnlineMeetingAsync()
        {
            var general = this.GeneralViewModel;
            var time = general.TimeViewModel;
            try
            {
                var meeting = await this.onlineMeetingService.CreateMeetingAsync(new OnlineMeetingRequest
                {
                    StartTime = time.IsAllDay ? time.StartDateTime : TimeZoneInfo.ConvertTimeToUtc(time.StartDateTime, time.StartTimeZone),
                    EndTime = time.IsAllDay ? time.EndDateTime : TimeZoneInfo.ConvertTimeToUtc(time.EndDateTime, time.EndTimeZone),
                    Subject = general.Title,
                    Location = general.Location,
                    Organizer = general.Organizer?.Email,
                    Participants = this.Invitees.Select(x => x.EmailAddress.Address).ToArray(),
                });
                if (meeting != null)
                {
                    general.OnlineMeetingUrl = meeting.JoinUrl;
                    general.OnlineMeetingUpdateUrl = meeting.UpdateUrl;
                    general.OnlineMeetingConfLink = meeting.ConfLink;
                    general.OnlineMeetingProperties = meeting.Properties;
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex);
            }
        }
    }
}
