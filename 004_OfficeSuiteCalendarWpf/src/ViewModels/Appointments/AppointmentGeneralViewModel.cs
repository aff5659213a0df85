/*
 * Holds the general fields of an appointment editor (calendar, organizer, title, location,
 * description, show-as, priority and online-meeting data) and reports whether they have changed.
 * HasChanges combines the base class's tracking of ChangeableProperties with the time
 * sub-view-model's own tracking, so callers load values first and then call
 * SetInitialChangableProperties to set the baseline. A calendar can be chosen through the picker
 * interaction or by switching the organizer to another account. Both routes go through
 * ChangeCurrentCalendar, which sets CurrentCalendar (and so Account) and then reads the folder's
 * name, colour and attendee-edit flag. Description is read live from the content provider, which
 * is shared with the spell-check view model.
 */
namespace OfficeSuite.Calendar.Wpf.ViewModels.Appointments
{
    using Core;
    using Core.ServiceInterfaces;
    using Enums;
    using Extensions;
    using Models;
    using OfficeSuite.Organizer.Common.Data;
    using OfficeSuite.Organizer.Common.Interfaces;
    using OfficeSuite.Organizer.Core.Data;
    using OfficeSuite.Organizer.Core.Interfaces;
    using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
    using OfficeSuite.Calendar.Core.DataServices;
    using OfficeSuite.Organizer.Wpf.ViewModels;
    using OfficeSuite.Framework;
    using QuareFen.Wpf.InteractionRequest;
    using Prism.Commands;
    using Storage.Entities;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Infrastructure;

    public class AppointmentGeneralViewModel : ChangeTrackingViewModel
    {
        /// <summary>
        /// Raised with the current calendar; the view returns the chosen identifier, and a null
        /// result leaves the calendar unchanged.
        /// </summary>
        public InteractionRequest<CalendarIdentifier, CalendarIdentifier> ShowCalendarPickerInteraction { get; } = new InteractionRequest<CalendarIdentifier, CalendarIdentifier>();

        private readonly ILocalizationService localization;
        private readonly IEventPriorityService eventPriorityService;
        private readonly ICalendarApplication calendarApplication;
        private EnumDescriptionMapping<AppointmentShowAsType> showAs;
        private string calendarColor;
        private bool isCurrentUserPrincipal;
        private string location;
        private bool recurrence;
        private string calendarName;
        private AppointmentTimeViewModel timeViewModel;
        private AppointmentOrganizerViewModel organizer;
        private CalendarIdentifier calendarIdentifier;
        private IContentProvider contentProvider;
        private bool canEditAttendees;
        private string title;
        private Account account;
        private string onlineMeetingUrl;
        private bool hadOnlineMeetingUrl;
        private int priority;

        public AppointmentGeneralViewModel(ICalendarApplication calendarApplication, SpellCheckViewModel spellCheckViewModel, ILocalizationService localization, ILogger logger, IEventPriorityService eventPriorityService)
            : base(logger)
        {
            this.SpellCheckViewModel = spellCheckViewModel;
            this.calendarApplication = calendarApplication;
            this.eventPriorityService = eventPriorityService;
            this.localization = localization;
            // Assigned through the property, not the field, so the PropertyChanged subscription
            // that forwards time edits as HasChanges is attached.
            this.TimeViewModel = new AppointmentTimeViewModel(localization, logger);
            // InitShowAsTypes must run before SetShowAs, because SetShowAs searches ShowAsTypes
            // with First and would throw on an empty list.
            this.InitShowAsTypes();
            this.SetShowAs(AppointmentShowAsType.Busy);

            // The command starts the asynchronous picker and returns without awaiting it.
            this.PickCalendarCommand = new DelegateCommand(() => this.ExecutePickCalendar().Forget(logger));
            this.SetHighPriorityCommand = new DelegateCommand(this.SetHighPriority);
            this.SetLowPriorityCommand = new DelegateCommand(this.SetLowPriority);
        }

        public SpellCheckViewModel SpellCheckViewModel { get; }

        public List<EnumDescriptionMapping<AppointmentShowAsType>> ShowAsTypes { get; } = new List<EnumDescriptionMapping<AppointmentShowAsType>>();

        /// <summary>
        /// Gets the command to set the event with high priority
        /// </summary>
        public ICommand SetHighPriorityCommand { get; private set; }

        /// <summary>
        /// Gets the command to set the event with low priority
        /// </summary>
        public ICommand SetLowPriorityCommand { get; private set; }

        public AppointmentTimeViewModel TimeViewModel
        {
            get
            {
                return timeViewModel;
            }
            set
            {
                timeViewModel = value;
                timeViewModel.PropertyChanged += this.TimeViewModelOnPropertyChanged;
                this.RaisePropertyChanged("TimeViewModel");
            }
        }

        private void TimeViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Every time property except IsTimezonesSelectionActive re-raises HasChanges, so
            // bindings re-read the combined value that includes TimeViewModel.HasChanges.
            if (e.PropertyName != "IsTimezonesSelectionActive")
            {
                this.RaisePropertyChanged("HasChanges");
            }
        }

        public DelegateCommand PickCalendarCommand { get; }

        /// <summary>
        /// Gets or sets the meeting organizer 
        /// </summary>
        public AppointmentOrganizerViewModel Organizer
        {
            get
            {
                return organizer;
            }

            set
            {
                // The previous organizer is captured first so its account can be compared after
                // SetProperty replaces the field.
                var oldOrganizer = organizer;
                this.SetProperty(ref this.organizer, value, "Organizer");
                // The calendar only follows the organizer when an existing organizer is replaced
                // by one with a different account; the first assignment from null never switches
                // the calendar. If the account or its default folder cannot be found, the calendar
                // stays as it was.
                if (oldOrganizer != null)
                {
                    if (oldOrganizer.Account != value?.Account)
                    {
                        if (value?.Account != null)
                        {
                            var calendarAccount = calendarApplication.GetAccount<ICalendarAccount>(value.Account);
                            if (calendarAccount != null)
                            {
                                var folder = calendarAccount.Folders.GetDefaultFolder();
                                if (folder != null)
                                {
                                    var identifier = new CalendarIdentifier(value.Account.Id, folder.Id);
                                    this.ChangeCurrentCalendar(identifier);
                                }
                            }
                        }
                    }
                }
            }
        }

        public DateTime OriginalStartTimeLocal { get; private set; }

        #region Calendar Management

        public CalendarIdentifier CurrentCalendar
        {
            get => calendarIdentifier;

            set
            {
                // This is a reference comparison, so a new identifier instance with the same ids
                // still counts as a change and resolves Account again. Assigning null keeps the
                // previous Account but still raises the notification.
                if (!ReferenceEquals(calendarIdentifier, value))
                {
                    calendarIdentifier = value;

                    if (calendarIdentifier != null)
                    {
                        // Account becomes null when no calendar account matches the identifier's
                        // AccountId.
                        var calendarAccount = calendarApplication.GetAccount<ICalendarAccount>(calendarIdentifier.AccountId);
                        this.Account = calendarAccount?.Account;
                    }

                    this.RaisePropertyChanged("CurrentCalendar");
                }
            }
        }

        public IContentProvider ContentProvider
        {
            get => contentProvider;

            set
            {
                contentProvider = value;
                this.SpellCheckViewModel.ContentProvider = value;
            }
        }

        private async Task ExecutePickCalendar()
        {
            try
            {
                // Any exception from the interaction or from ChangeCurrentCalendar is logged and
                // not rethrown, because the command does not await this task.
                CalendarIdentifier result = await ShowCalendarPickerInteraction.RaiseAsync(CurrentCalendar);

                if (result != null)
                {
                    this.ChangeCurrentCalendar(result);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex);
            }
        }

        /// <summary>
        /// Requires a non-null identifier whose account and folder both resolve; none of the
        /// lookups here are null-checked. Name, colour and attendee flag are set only after
        /// CurrentCalendar, which has already updated Account.
        /// </summary>
        public void ChangeCurrentCalendar(CalendarIdentifier calendarIdentifier)
        {
            CurrentCalendar = calendarIdentifier;

            var calendarAccount = calendarApplication.GetAccount<ICalendarAccount>(calendarIdentifier.AccountId);
            var folder = calendarAccount.Folders.GetFolder(calendarIdentifier.FolderId);
            this.CalendarName = folder.Name;
            this.CalendarColor = folder.Color;
            // CanEditAttendees is the negation of the folder's IsNonDefaultGmail check, evaluated
            // against the mail address of the calendar's account.
            CanEditAttendees = !folder.IsNonDefaultGmail(calendarApplication.GetMailAddress(calendarAccount.Account));
        }
        #endregion

        #region Initialize Data & Fields

        private void InitShowAsTypes()
        {
            // Enum values whose description is null or empty are left out of ShowAsTypes, so they
            // can't be shown in the list. SetShowAs with such a value throws
            // InvalidOperationException from First.
            foreach (AppointmentShowAsType enumValue in Enum.GetValues(typeof(AppointmentShowAsType)))
            {
                string description = enumValue.ToDescription();
                if (!string.IsNullOrEmpty(description))
                {
                    EnumDescriptionMapping<AppointmentShowAsType> mailType = new EnumDescriptionMapping<AppointmentShowAsType>(enumValue, description);
                    ShowAsTypes.Add(mailType);
                }
            }
        }

        public EnumDescriptionMapping<AppointmentShowAsType> ShowAs
        {
            get => showAs;

            set
            {
                // Uses the mapping type's != operator, so the notification fires only when that
                // operator reports a difference.
                if (value != showAs)
                {
                    showAs = value;
                    this.RaisePropertyChanged("ShowAs");
                }
            }
        }

        public void SetShowAs(AppointmentShowAsType value)
        {
            // Selects the ShowAsTypes entry for the enum value, so the bound selection is the same
            // instance as the one held in the list.
            ShowAs = ShowAsTypes.First(mailType => mailType.EnumValue == value);
        }

        public String CalendarColor
        {
            get
            {
                return calendarColor;
            }

            set
            {
                calendarColor = value;
                this.RaisePropertyChanged("CalendarColor");
            }
        }

        public bool IsCurrentUserPrincipal
        {
            get
            {
                return isCurrentUserPrincipal;
            }

            set
            {
                isCurrentUserPrincipal = value;
                this.RaisePropertyChanged("IsCurrentUserPrincipal");
            }
        }

        public String CalendarName
        {
            get
            {
                return calendarName;
            }

            set
            {
                calendarName = value;
                this.RaisePropertyChanged("CalendarName");
            }
        }

        public String Location
        {
            get
            {
                return location;
            }

            set
            {
                location = value;
                this.RaisePropertyChanged("Location");
            }
        }

        public String Description
        {
            get
            {
                try
                {
                    // Read from the provider on every access, including each time
                    // ChangeableProperties is built. It is null when no provider is set.
                    return this.ContentProvider?.GetContent();
                }
                catch (Exception ex)
                {
                    // Provider failures are logged and turned into an empty description, so change
                    // tracking and saving continue.
                    this.logger.LogError("Failed to get Description from EventEditor's browser. The Description GET property threw an exception:", ex);
                    this.logger.LogError("The logic will ignore this exception and go along with an EMPTY DESCRIPTION.");
                    return string.Empty;
                }
            }
        }

        public bool Recurrence
        {
            get
            {
                return recurrence;
            }

            set
            {
                recurrence = value;
                this.RaisePropertyChanged("Recurrence");
            }
        }

        public void SetStartDateTime(DateTime appointmentStart, TimeZoneInfo timeZoneInfo)
        {
            // Keeps the start exactly as passed in; later edits in TimeViewModel don't alter
            // OriginalStartTimeLocal. The end time has no such copy.
            this.OriginalStartTimeLocal = appointmentStart;
            this.TimeViewModel.SetStartDateTime(appointmentStart, timeZoneInfo);
        }

        public void SetEndDateTime(DateTime appointmentEnd, TimeZoneInfo timeZoneInfo)
        {
            this.TimeViewModel.SetEndDateTime(appointmentEnd, timeZoneInfo);
        }

        /// <summary>
        /// A new dictionary is built on each access. Null strings become empty, so a null title and
        /// "" compare as equal. ShowAs is stored as its EnumValue, which requires ShowAs to be set;
        /// the constructor does this through SetShowAs.
        /// </summary>
        protected override IDictionary<string, object> ChangeableProperties => new Dictionary<string, object>
        {
            {nameof(this.Account), Account},
            {nameof(this.ShowAs), this.ShowAs.EnumValue},
            {nameof(this.Title), this.Title ?? string.Empty},
            {nameof(this.Description), this.Description ?? string.Empty},
            {nameof(this.Location), this.Location ?? string.Empty },
            {nameof(this.Priority), this.Priority },
        };

        public override void SetInitialChangableProperties()
        {
            base.SetInitialChangableProperties();
            // Sets the baseline for both parts together, so edits made before this call are not
            // counted by either.
            this.TimeViewModel.SetInitialChangableProperties();
        }

        /// <summary>
        /// For example, changing only the end time makes TimeViewModel.HasChanges true. This
        /// property is then true even though every ChangeableProperties value still matches.
        /// </summary>
        public override bool HasChanges => TimeViewModel.HasChanges || base.HasChanges;

        #endregion Initialize Data & Fields

        #region Properties

        public bool CanEditAttendees
        {
            get => canEditAttendees;
            set
            {
                canEditAttendees = value;
                this.RaisePropertyChanged(nameof(CanEditAttendees));
            }
        }

        public string Title
        {
            get => title;
            set
            {
                if (title != value)
                {
                    title = value;
                    this.RaisePropertyChanged(nameof(Title));
                }
            }
        }

        public Account Account
        {
            get => account;
            set => this.SetProperty(ref account, value);
        }

        public bool IsOnlineMeeting => !string.IsNullOrEmpty(this.OnlineMeetingUrl);

        public string OnlineMeetingUrl
        {
            get => onlineMeetingUrl;
            set
            {
                // SetProperty returns true only when the value actually changed, so
                // IsOnlineMeeting is re-raised only then.
                if (this.SetProperty(ref onlineMeetingUrl, value))
                {
                    this.RaisePropertyChanged(nameof(IsOnlineMeeting));
                }
            }
        }

        public bool HadOnlineMeetingUrl
        {
            get => hadOnlineMeetingUrl;
            set => this.SetProperty(ref hadOnlineMeetingUrl, value);
        }

        public string OnlineMeetingProperties { get; set; }

        public string OnlineMeetingUpdateUrl { get; set; }

        public string OnlineMeetingConfLink { get; set; }

        /// <summary>
        /// Gets or sets priority
        /// </summary>
        public int Priority
        {
            get
            {
                return this.priority;
            }
            set
            {
                // IsLowPriority and IsHighPriority are re-raised on every assignment, even an
                // unchanged one, because both are computed from Priority by the priority service.
                this.SetProperty(ref priority, value);
                this.RaisePropertyChanged(nameof(IsLowPriority));
                this.RaisePropertyChanged(nameof(IsHighPriority));
            }
        }

        public bool IsMasterAppointmentAllDay { get; set; }

        public bool IsLowPriority
        {
            get
            {
                return this.eventPriorityService.IsLowPriority(this.Priority);
            }
        }

        public bool IsHighPriority
        {
            get { return this.eventPriorityService.IsHighPriority(this.Priority); }
        }

        #endregion Properties

        #region Events

        /// <summary>
        /// Sets priority to low
        /// </summary>
        private void SetLowPriority()
        {
            // Acts as a toggle. If Priority already equals the service's low value, it becomes the
            // undefined value; any other value, including high, becomes low.
            int lowPriority = this.eventPriorityService.GetLowPriority();
            if (this.Priority == lowPriority)
            {
                this.Priority = this.eventPriorityService.GetUndefinedPriority();
            }
            else
            {
                this.Priority = lowPriority;
            }
        }

        /// <summary>
        /// Sets priority to high
        /// </summary>
        private void SetHighPriority()
        {
            // Mirrors SetLowPriority. Pressing high twice returns Priority to the undefined value;
            // pressing it while low switches straight to high.
            int highPriority = this.eventPriorityService.GetHighPriority();
            if (this.Priority == highPriority)
            {
                this.Priority = this.eventPriorityService.GetUndefinedPriority();
            }
            else
            {
                this.Priority = highPriority;
            }
        }

        #endregion Events
    }
}
