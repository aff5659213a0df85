/*
 * Builds the display state for an invitation received by mail by comparing the invitation event
 * with the account's calendar copy of the same meeting. The constructor stores the services and
 * the message sender, then subscribes to the application's meeting created, updated and deleted
 * events; each of these reruns Sync for a matching Uid. Sync looks up the calendar copy and the
 * series root, sets the change flags through CompareEvents, rebuilds the attendee text, and lets
 * the derived class add its own state through SyncMethodSpecific. It then adds general and time
 * zone info messages and creates the calendar notifications. Unsubscribe must be called to detach
 * the handlers.
 */
using OfficeSuite.CalculatedProperties;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Extensions;
using OfficeSuite.Organizer.Wpf.Models;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using ParticipationStatus = OfficeSuite.Organizer.Common.Enums.ParticipationStatus;

namespace OfficeSuite.Mail.Wpf.ViewModels.Invitations;

/// <summary>
/// Bindable base for invitation view models; every setter raises PropertyChanged only when the
/// value actually changes, so bindings are not refreshed needlessly.
/// </summary>
public abstract class InvitationViewModelBase : BindableBase
{
    private string attendeesFormat;
    private string currentTime;
    private string description;
    private bool isAttendeesChanged;
    private bool isDescriptionChanged;
    private bool isLocationChanged;
    private bool isMissing;
    private bool isOrganizerChanged;
    private bool isRecurrenceChanged;
    private bool isRecurrenceException;
    private bool isRescheduled;
    private bool isUpdateNotAppliedYet;
    private bool isSummaryChanged;
    private bool isUpdated;
    private bool isUserNotAttendeeIgnored;
    private bool isWhenChanged;
    private string location;
    private string organizer;
    private string recurrenceWhen;
    private bool showAttendees;
    private bool showAddToCalendar;
    private bool showCounterButtons;
    private bool showCurrentAndProposedTimes;
    private DateTime? dateShown;
    private bool showMessage;
    private bool showMissing;
    private bool showReceivedBeforeAccountCreated;
    private bool showNoCalendarConnected;
    private bool showRequestButtons;
    private bool isRecurrenceRescheduled;
    /// <summary>
    /// Account whose mail and calendar views are resolved through application on each use by
    /// MailAccount and by the calendar lookups.
    /// </summary>
    protected readonly Organizer.Common.Data.Account account;
    protected readonly IMailApplication application;
    private readonly IEventDescriptionFormatter eventDescriptionMetadataFilter;
    private readonly ICalendarEventDescriptor calendarEventDescriptor;
    /// <summary>
    /// Captured once in the constructor from the localization service and used to format the short
    /// date and time strings.
    /// </summary>
    protected CultureInfo cultureInfo;

    /// <summary>
    /// Called by Sync after ClearData with the calendar copy, or null when none was found, so
    /// derived classes set their buttons and messages on a cleared state.
    /// </summary>
    protected abstract void SyncMethodSpecific(ICalendarEvent currentEvent);

    protected InvitationViewModelBase(
        IMailMessageSummaryLight mailMessageViewModel, ICalendarEvent mailEvent, IAttendee attendee, Organizer.Common.Data.Account account,
        ICalendar calendar, IMailApplication application, ILocalizationService localizationService,
        IEventDescriptionFormatter eventDescriptionMetadataFilter, ICalendarEventDescriptor calendarEventDescriptor)
    {
        // Message is created first because its PropertyChanged handler is attached later in this
        // constructor.
        Message = new InfoMessageData();
        this.application = application;
        this.eventDescriptionMetadataFilter = eventDescriptionMetadataFilter;
        this.calendarEventDescriptor = calendarEventDescriptor;
        // account and application must be set before MailAccount is read below, since MailAccount
        // resolves through both.
        this.account = account;
            
        MailMessage = mailMessageViewModel;

        cultureInfo = localizationService.CultureInfo;
            
        Event = mailEvent;
        // The description is filtered once here; CompareEvents filters the calendar copy's
        // description the same way so both sides compare like with like.
        Description = FixDescription(Event?.Description);
        Attendee = attendee;
            
        PropertyHelper = new PropertyHelper(OnPropertyChanged);

        InfoMessages = [];

        // These handlers keep this instance referenced by the application until Unsubscribe
        // removes them.
        application.MeetingCreated += ApplicationOnMeetingCreated;
        application.MeetingUpdated += ApplicationOnMeetingUpdated;
        application.MeetingDeleted += ApplicationOnMeetingDeleted;
        Message.PropertyChanged += MessageOnPropertyChanged;

        // When MailAccount is null the whole chain short-circuits and MailMessage.Id is not read.
        var mailMessageSummaryWithAddresses = MailAccount?.MailMessages?.GetWithAddresses(MailMessage.Id);
        // The From list is preferred; the Sender list is used only when From yields no first
        // entry. With neither, Address stays null and Name becomes empty.
        var first = mailMessageSummaryWithAddresses?.From?.FirstOrDefault() ?? mailMessageSummaryWithAddresses?.Sender?.FirstOrDefault();
        FromEmailAddress = new EmailAddress
        {
            Address = first?.Address,
            Name = first?.Name ?? string.Empty,
        };
    }

    public SelectEventNotification ViewEventInCalendarNotification { get; private set; }

    /// <summary>
    /// Resolved anew on each access, so it reflects the account currently held by the application
    /// and is null when application is null or no mail account matches.
    /// </summary>
    protected IMailAccount MailAccount => application?.GetAccount<IMailAccount>(account);

    public PropertyHelper PropertyHelper { get; }
    protected IMailMessageSummaryLight MailMessage { get; set; }
    public ICalendarEvent Event { get; }
    public IAttendee Attendee { get; protected set; }
    public IAttendee SenderAttendee { get; private set; }
    protected bool IsOrganizer { get; private set; }
    protected bool IsSentFromYou { get; private set; }
    /// <summary>
    /// Computed from Event on every read; Sync raises its change notification explicitly because it
    /// has no backing field.
    /// </summary>
    public string When => GetDateFromToString(Event);

    public string RecurrenceWhen
    {
        get => recurrenceWhen;
        set
        {
            if (recurrenceWhen != value)
            {
                recurrenceWhen = value;
                RaisePropertyChanged(nameof(RecurrenceWhen));
            }
        }
    }

    public string CurrentTime
    {
        get => currentTime;
        protected set
        {
            if (currentTime != value)
            {
                currentTime = value;
                RaisePropertyChanged(nameof(CurrentTime));
            }
        }
    }

    /// <summary>
    /// Needs both start and end; otherwise empty. For a start on a Tuesday in March under an
    /// English culture this gives "TUE, MAR".
    /// </summary>
    public string ShortDayOfWeekAndMonth
    {
        get
        {
            if (!Event.DtStartLocal.HasValue || !Event.DtEndLocal.HasValue)
            {
                return string.Empty;
            }
            else
            {
                return Event.DtStartLocal.Value.ToString("ddd, MMM", cultureInfo).ToUpperInvariant();
            }
        }
    }

    /// <summary>
    /// Empty for all-day events or a missing start or end; otherwise a 24-hour time such as
    /// "09:30".
    /// </summary>
    public string ShortStartTime
    {
        get
        {
            if (!Event.DtStartLocal.HasValue || !Event.DtEndLocal.HasValue || Event.IsAllDay)
            {
                return string.Empty;
            }
            else
            {
                return Event.DtStartLocal.Value.ToString("HH:mm", cultureInfo).ToUpperInvariant();
            }
        }
    }

            
    /// <summary>
    /// These read the invitation's own fields (HasLocation reads Event.Location, not the Location
    /// property) except HasDescription, HasOrganizer and HasCurrentTime, which read the bindable
    /// properties.
    /// </summary>
    public bool HasLocation => !string.IsNullOrEmpty(Event.Location);
    public bool HasRecurrence => Event.RecurrenceType != OfficeSuite.Organizer.Common.Enums.RecurrenceType.None;
    public bool HasDescription => !string.IsNullOrEmpty(Description);
    public bool HasOrganizer => !string.IsNullOrEmpty(Organizer);
    public bool HasCurrentTime => !string.IsNullOrEmpty(CurrentTime);

    public bool IsSummaryChanged
    {
        get => isSummaryChanged;
        private set
        {
            if (isSummaryChanged != value)
            {
                isSummaryChanged = value;
                RaisePropertyChanged(nameof(IsSummaryChanged));
            }
        }
    }
            
    public bool IsLocationChanged
    {
        get => isLocationChanged;
        private set
        {
            if (isLocationChanged != value)
            {
                isLocationChanged = value;
                RaisePropertyChanged(nameof(IsLocationChanged));
            }
        }
    }
            
    public bool IsWhenChanged
    {
        get => isWhenChanged;
        private set
        {
            if (isWhenChanged != value)
            {
                isWhenChanged = value;
                RaisePropertyChanged(nameof(IsWhenChanged));
            }
        }
    }
            
    public bool IsRecurrenceChanged
    {
        get => isRecurrenceChanged;
        private set
        {
            if (isRecurrenceChanged != value)
            {
                isRecurrenceChanged = value;
                RaisePropertyChanged(nameof(IsRecurrenceChanged));
            }
        }
    }

    public bool IsRecurrenceRescheduled
    {
        get => isRecurrenceRescheduled;
        private set
        {
            if (isRecurrenceRescheduled != value)
            {
                isRecurrenceRescheduled = value;
                RaisePropertyChanged(nameof(IsRecurrenceRescheduled));
            }
        }
    }
            
    public bool IsOrganizerChanged
    {
        get => isOrganizerChanged;
        private set
        {
            if (isOrganizerChanged != value)
            {
                isOrganizerChanged = value;
                RaisePropertyChanged(nameof(IsOrganizerChanged));
            }
        }
    }
            
    public bool IsAttendeesChanged
    {
        get => isAttendeesChanged;
        protected set
        {
            if (isAttendeesChanged != value)
            {
                isAttendeesChanged = value;
                RaisePropertyChanged(nameof(IsAttendeesChanged));
            }
        }
    }
            
    public bool IsRecurrenceException
    {
        get => isRecurrenceException;
        protected set
        {
            if (isRecurrenceException != value)
            {
                isRecurrenceException = value;
                RaisePropertyChanged(nameof(IsRecurrenceException));
            }
        }
    }

    public bool IsDescriptionChanged
    {
        get => isDescriptionChanged;
        protected set
        {
            if (isDescriptionChanged != value)
            {
                isDescriptionChanged = value;
                RaisePropertyChanged(nameof(IsDescriptionChanged));
            }
        }
    }
            
    public string Organizer
    {
        get => organizer;
        set
        {
            if (organizer != value)
            {
                organizer = value;
                RaisePropertyChanged(nameof(Organizer));
            }
        }
    }

    public string AttendeesFormat
    {
        get => attendeesFormat;
        protected set
        {
            if (value != attendeesFormat)
            {
                attendeesFormat = value;
                RaisePropertyChanged(nameof(AttendeesFormat));
            }
        }
    }

    /// <summary>
    /// Holds two entries per attendee in Event.Attendees order: status at index 2i and role at
    /// 2i+1, matching the {2i} and {2i+1} placeholders in AttendeesFormat.
    /// </summary>
    public List<object> AttendeesParams { get; private set; }

    public string AttendeeFull { get; protected set; }

    /// <summary>
    /// Setting also raises HasDescription, because that property is computed from this one.
    /// </summary>
    public string Description
    {
        get => description;
        set
        {
            if (description != value)
            {
                description = value;
                RaisePropertyChanged(nameof(Description));
                RaisePropertyChanged(nameof(HasDescription));
            }
        }
    }

    public string Location
    {
        get => location;
        set
        {
            if (location != value)
            {
                location = value;
                RaisePropertyChanged(nameof(Location));
                RaisePropertyChanged(nameof(HasLocation));
            }
        }
    }

    public bool IsMissing
    {
        get => isMissing;
        private set
        {
            if (isMissing != value)
            {
                isMissing = value;
                RaisePropertyChanged(nameof(IsMissing));
            }
        }
    }

    public bool IsUpdated
    {
        get => isUpdated;
        private set
        {
            if (isUpdated != value)
            {
                isUpdated = value;
                RaisePropertyChanged(nameof(IsUpdated));
            }
        }
    }

    public bool IsUserNotAttendeeIgnored
    {
        get => isUserNotAttendeeIgnored;
        protected set
        {
            if (isUserNotAttendeeIgnored != value)
            {
                isUserNotAttendeeIgnored = value;
                RaisePropertyChanged(nameof(IsUserNotAttendeeIgnored));
            }
        }
    }

    public bool IsRescheduled
    {
        get => isRescheduled;
        private set
        {
            if (isRescheduled != value)
            {
                isRescheduled = value;
                RaisePropertyChanged(nameof(IsRescheduled));
            }
        }
    }

    public bool IsUpdateNotAppliedYet
    {
        get => isUpdateNotAppliedYet;
        protected set
        {
            if (isUpdateNotAppliedYet != value)
            {
                isUpdateNotAppliedYet = value;
                RaisePropertyChanged(nameof(IsUpdateNotAppliedYet));
            }
        }
    }

    public bool ShowCurrentAndProposedTimes
    {
        get => showCurrentAndProposedTimes;
        protected set
        {
            if (showCurrentAndProposedTimes != value)
            {
                showCurrentAndProposedTimes = value;
                RaisePropertyChanged(nameof(ShowCurrentAndProposedTimes));
            }
        }
    }

    public DateTime? DateShown
    {
        get => dateShown;
        protected set
        {
            if (dateShown != value)
            {
                dateShown = value;
                RaisePropertyChanged(nameof(DateShown));
            }
        }
    }

    /// <summary>
    /// Reused across syncs; ClearData empties its FormatParams rather than replacing the object, so
    /// bindings to it stay attached.
    /// </summary>
    public InfoMessageData Message { get; }

    public bool ShowMessage
    {
        get => showMessage;
        protected set
        {
            if (showMessage != value)
            {
                showMessage = value;
                RaisePropertyChanged(nameof(ShowMessage));
            }
        }
    }

    /// <summary>
    /// Rebuilt on every Sync: ClearData empties it, then the derived class, missing check, time
    /// zone check and general messages append in that order.
    /// </summary>
    public IList<InfoMessageData> InfoMessages { get; }

    public bool ShowRequestButtons
    {
        get => showRequestButtons;
        protected set
        {
            if (showRequestButtons != value)
            {
                showRequestButtons = value;
                RaisePropertyChanged(nameof(ShowRequestButtons));
            }
        }
    }

    public bool ShowCounterButtons
    {
        get => showCounterButtons;
        protected set
        {
            if (showCounterButtons != value)
            {
                showCounterButtons = value;
                RaisePropertyChanged(nameof(ShowCounterButtons));
            }
        }
    }

    public bool ShowMissing
    {
        get => showMissing;

        protected set
        {
            if (showMissing != value)
            {
                showMissing = value;
                RaisePropertyChanged(nameof(ShowMissing));
            }
        }
    }

    public bool ShowReceivedBeforeAccountCreated
    {
        get => showReceivedBeforeAccountCreated;
        protected set
        {
            if (showReceivedBeforeAccountCreated != value)
            {
                showReceivedBeforeAccountCreated = value;
                RaisePropertyChanged(nameof(ShowReceivedBeforeAccountCreated));
            }
        }
    }

    public bool ShowNoCalendarConnected
    {
        get => showNoCalendarConnected;
        protected set
        {
            if (showNoCalendarConnected != value)
            {
                showNoCalendarConnected = value;
                RaisePropertyChanged(nameof(ShowNoCalendarConnected));
            }
        }
    }
            
    public bool ShowAttendees
    {
        get => showAttendees;
        protected set
        {
            if (showAttendees != value)
            {
                showAttendees = value;
                RaisePropertyChanged(nameof(ShowAttendees));
            }
        }
    }

    public bool ShowAddToCalendar
    {
        get => showAddToCalendar;
        protected set
        {
            if (showAddToCalendar != value)
            {
                showAddToCalendar = value;
                RaisePropertyChanged(nameof(ShowAddToCalendar));
            }
        }
    }

    public ProposeNewTimeNotification ProposeNewTimeNotification { get; private set; }
    public EditEventNotification OpenAppointmentEditorNotification { get; private set; }

    /// <summary>
    /// Relays a change that the inner message reports under the name Message as a change of this
    /// view model's Message property, so bindings to its members refresh.
    /// </summary>
    private void MessageOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(Message))
        {
            RaisePropertyChanged(nameof(Message));
        }
    }

    /// <summary>
    /// Matching is on Uid only, so a change to any occurrence of the series reruns a full Sync.
    /// </summary>
    private void ApplicationOnMeetingDeleted(object sender, MeetingDeletedAction e)
    {
        if (e.ComponentIdentifier == Event.Uid)
        {
            Sync();
        }
    }

    private void ApplicationOnMeetingUpdated(object sender, MeetingUpdatedAction e)
    {
        if (e.ComponentIdentifier == Event.Uid)
        {
            Sync();
        }
    }

    private void ApplicationOnMeetingCreated(object sender, MeetingCreatedAction e)
    {
        if (e.ComponentIdentifier == Event.Uid)
        {
            Sync();
        }
    }

    /// <summary>
    /// Removes the three handlers attached in the constructor; Message's PropertyChanged handler is
    /// left attached.
    /// </summary>
    public void Unsubscribe()
    {
        application.MeetingCreated -= ApplicationOnMeetingCreated;
        application.MeetingUpdated -= ApplicationOnMeetingUpdated;
        application.MeetingDeleted -= ApplicationOnMeetingDeleted;
    }

    private string FixDescription(string text)
    {
        return eventDescriptionMetadataFilter.FilterEventDescription(text);
    }

    /// <summary>
    /// Resets every change flag, then sets the flags that
    /// differ from the calendar copy. A null currentEvent leaves all those flags false, and only
    /// the organizer fields are updated. IsUpdated is also set back to false when the
    /// event is rescheduled.
    /// </summary>
    private void CompareEvents(ICalendarEvent currentEvent)
    {
        IsLocationChanged = false;
        IsAttendeesChanged = false;
        IsOrganizerChanged = false;
        IsRecurrenceChanged = false;
        IsRecurrenceRescheduled = false;
        IsSummaryChanged = false;
        IsRescheduled = false;
        IsWhenChanged = false;
        IsUpdateNotAppliedYet = false;
        IsDescriptionChanged = false;
        IsUpdated = false;

        if (currentEvent != null)
        {
            // Derived classes can override CheckTimeChanges to skip the time and recurrence
            // comparison; all flags then stay false from the reset above.
            if (CheckTimeChanges())
            {
                var end = Event.DtEndLocal;
                // An all-day invitation whose start equals its end is treated as lasting one day:
                // the end is moved one day forward before comparing with the calendar copy's end.
                if (Event.IsAllDay && end.HasValue)
                {
                    if (Event.DtStartLocal.Equals(Event.DtEndLocal))
                    {
                        end = end.Value.AddDays(1);
                    }
                }

                // A mismatch in the all-day flag counts on its own; start and end are compared
                // only when the invitation has both.
                if (Event.IsAllDay != currentEvent.IsAllDay || (Event.DtStartLocal.HasValue && Event.DtEndLocal.HasValue &&
                                                                (!Event.DtStartLocal.Equals(currentEvent.DtStartLocal) ||
                                                                 !end.Equals(currentEvent.DtEndLocal))))
                {
                    IsWhenChanged = true;
                    UpdatePropertyDifferent();
                }

                // A different recurrence type counts as both a change and a reschedule.
                if (!Event.RecurrenceType.Equals(currentEvent.RecurrenceType))
                {
                    IsRecurrenceChanged = true;
                    IsRecurrenceRescheduled = true;
                    UpdatePropertyDifferent();
                }
                else
                {
                    var recurrenceDifference = Event.CompareRecurrence(currentEvent);
                    if (recurrenceDifference != 0)
                    {
                        IsRecurrenceChanged = true;
                        // With the same type, a difference that includes ByDay or Count is
                        // reported as changed but not rescheduled; any other difference also
                        // counts as a reschedule.
                        IsRecurrenceRescheduled = !(recurrenceDifference.HasFlag(RecurrenceDifference.ByDay) ||
                                                    recurrenceDifference.HasFlag(RecurrenceDifference.Count));
                        UpdatePropertyDifferent();
                    }
                }
            }

            // Derived classes can override CheckUpdatedAdditionalProperties to skip the location,
            // organizer, summary, description and attendee comparisons.
            if (CheckUpdatedAdditionalProperties())
            {
                // Location and organizer compare case-insensitively under the current culture,
                // with null treated as empty.
                if (!string.Equals(Event.Location ?? string.Empty, currentEvent.Location ?? string.Empty,
                        StringComparison.CurrentCultureIgnoreCase))
                {
                    IsLocationChanged = true;
                    UpdatePropertyDifferent();
                }

                // A calendar copy without an organizer is compared as an empty organizer email.
                if (!string.Equals(Event.Organizer?.Email ?? string.Empty, currentEvent.Organizer?.Email ?? string.Empty,
                        StringComparison.CurrentCultureIgnoreCase))
                {
                    IsOrganizerChanged = true;
                    UpdatePropertyDifferent();
                }

                // Summary comparison is case-sensitive. An invitation summary that equals the
                // calendar summary with "FW: " in front is not counted as changed, so "FW: Review"
                // against "Review" leaves the flag false.
                if (!string.Equals(Event.Summary ?? string.Empty, currentEvent.Summary ?? string.Empty))
                {
                    if (!string.Equals(Event.Summary ?? string.Empty, $"FW: {currentEvent.Summary}"))
                    {
                        IsSummaryChanged = true;
                        UpdatePropertyDifferent();
                    }
                }

                if (!string.Equals(Description ?? string.Empty, FixDescription(currentEvent.Description) ?? string.Empty))
                {
                    IsDescriptionChanged = true;
                    UpdatePropertyDifferent();
                }

                // AttendeesEqual receives the calendar copy's list here, which is non-null only
                // because currentEvent was checked above.
                if (!AttendeesEqual(Event.Attendees, currentEvent.Attendees))
                {
                    IsAttendeesChanged = true;
                    UpdatePropertyDifferent();
                }
            }
        }

        // When the invitation has no organizer but the calendar copy has one, the copy's email
        // decides IsOrganizer and the shown organizer text is cleared. Otherwise the invitation's
        // organizer is shown as "Name <email>" or just the email.
        var organizerEmail = Event.Organizer?.Email;
        if (organizerEmail == null && currentEvent != null && currentEvent.Organizer != null)
        {
            organizerEmail = currentEvent.Organizer?.Email;
            Organizer = null;
        }
        else if (Event.Organizer != null)
        {
            Organizer = CreateNameEmailText(Event.Organizer.CommonName, Event.Organizer.Email, null, null);
        }
        // IsOrganizer is true only when that email equals the mail account's address, ignoring
        // case.
        IsOrganizer = string.Equals(organizerEmail, MailAccount?.MailAddress, StringComparison.CurrentCultureIgnoreCase);

        // A reschedule comes from a time change or a recurrence change flagged as a reschedule;
        // attendee, summary or location changes alone only set IsUpdated.
        IsRescheduled = IsWhenChanged || IsRecurrenceRescheduled;
        if (IsRescheduled)
        {
            //We don't want both rescheduled and updated labels to be shown
            IsUpdated = false;
        }
    }

    /// <summary>
    /// Raised at the end of every AddGeneralInfoMessages call, whether or not any message was
    /// added.
    /// </summary>
    public event EventHandler InfoMessagesUpdated;

    /// <summary>
    /// Hook for derived classes; the default true keeps the non-time comparisons in CompareEvents.
    /// </summary>
    protected virtual bool CheckUpdatedAdditionalProperties()
    {
        return true;
    }

    /// <summary>
    /// Hook for derived classes; the default true keeps the time and recurrence comparisons in
    /// CompareEvents.
    /// </summary>
    protected virtual bool CheckTimeChanges()
    {
        return true;
    }

    private void AddGeneralInfoMessages()
    {
        // Nothing is added without a calendar account for this account, but InfoMessagesUpdated is
        // still raised below.
        var calendarAccount = application.GetAccount<ICalendarAccount>(account);
        if (calendarAccount != null)
        {
            // The updated notice also depends on the account setting and is suppressed when the
            // event counts as rescheduled.
            if (IsUpdated && !IsRescheduled && calendarAccount.Settings.ShowEventUpdatedInfoMessage)
            {
                InfoMessages.Add(new InfoMessageData
                {
                    Message = InfoMessage.EventUpdated
                });
            }

            // A pending update takes precedence: the rescheduled notice is added only when
            // IsUpdateNotAppliedYet is false.
            if (IsUpdateNotAppliedYet)
            {
                InfoMessages.Add(new InfoMessageData
                {
                    Message = InfoMessage.EventUpdateNotAppliedYet
                });
            }
            else if (IsRescheduled)
            {
                InfoMessages.Add(new InfoMessageData
                {
                    Message = InfoMessage.EventRescheduled
                });
            }

            if (IsRecurrenceException)
            {
                InfoMessages.Add(new InfoMessageData
                {
                    Message = InfoMessage.RecurrenceException
                });
            }
        }

        InfoMessagesUpdated?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Called for every difference CompareEvents finds, so any single difference marks the
    /// invitation as updated.
    /// </summary>
    private void UpdatePropertyDifferent()
    {
        IsUpdated = true;
    }

    /// <summary>
    /// Compares attendee sets by email, ignoring case. The organizer is taken out of the
    /// invitation's list first. Attendees that exist only in the calendar copy are ignored when
    /// they are the organizer or the account's own address, and any other extra one makes the lists
    /// unequal. Whatever is left unmatched in the invitation list also makes them unequal.
    /// An invitation without an organizer has no organizer taken out or ignored.
    /// </summary>
    private bool AttendeesEqual(IEnumerable<IAttendee> eventAttendees, IEnumerable<IAttendee> currentEventAttendees)
    {
        // A copy is made so matched attendees can be removed without touching the event's own
        // collection.
        var eventAttendeesList = eventAttendees.ToList();
        var organizer = eventAttendeesList.FirstOrDefault(x => x.Email.Equals(Event.Organizer?.Email, StringComparison.InvariantCultureIgnoreCase));
        if (organizer != null)
        {
            eventAttendeesList.Remove(organizer);
        }

        // The account's own entry in the calendar copy is found once; its email is then skipped
        // when it has no match in the invitation.
        var currentlyProcessedByEmailAddress = currentEventAttendees.FirstOrDefault(x => x.Email.Equals(MailAccount?.MailAddress, StringComparison.CurrentCultureIgnoreCase));
        foreach (var attendee in currentEventAttendees)
        {
            // Each calendar attendee consumes at most one invitation attendee with the same email,
            // so duplicates must pair up one for one to stay equal.
            var eventAttendee = eventAttendeesList.FirstOrDefault(x => x.Email.Equals(attendee.Email, StringComparison.InvariantCultureIgnoreCase));
            if (eventAttendee == null)
            {
                if (attendee.Email.Equals(Event.Organizer?.Email, StringComparison.CurrentCultureIgnoreCase) ||
                    (currentlyProcessedByEmailAddress != null && attendee.Email.Equals(currentlyProcessedByEmailAddress.Email, StringComparison.InvariantCultureIgnoreCase)))
                {
                    continue;
                }

                return false;
            }

            eventAttendeesList.Remove(eventAttendee);
        }

        return eventAttendeesList.Count == 0;
    }

    /// <summary>
    /// Only attendees who respond by email are considered. The attendee's email is trimmed before
    /// an ordinal case-insensitive match, while mailAddress is used as given. Returns the first
    /// match or null.
    /// </summary>
    protected IAttendee FindAttendee(IEnumerable<IAttendee> attendees, string mailAddress)
    {
        foreach (var attendee in attendees)
        {
            if (attendee.RespondByEmail && string.Equals(attendee.Email.Trim(), mailAddress, StringComparison.OrdinalIgnoreCase))
            {
                return attendee;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns null when the event has no start; a missing end is passed on to the descriptor as
    /// null.
    /// </summary>
    protected string GetDateFromToString(ICalendarEvent forEvent)
    {
        if (!forEvent.DtStartLocal.HasValue)
        {
            return null;
        }

        return calendarEventDescriptor.GetWhenDescriptionShort(forEvent.DtStartLocal, forEvent.DtEndLocal,
            forEvent.IsAllDay, true);
    }

    /// <summary>
    /// Builds one line per attendee and the matching parameter list. For the first attendee, index
    /// 0 gives "Ann &lt;ann@x&gt; ({1}, {0})" with status at position 0 and role at 1; the second
    /// attendee uses {3} and {2}.
    /// </summary>
    private void FillAttendees()
    {
        var index = 0;
        var items = new List<string>();
        AttendeesParams = [];
        foreach (var attendee in Event.Attendees)
        {
            items.Add(CreateNameEmailText(attendee.CommonName, attendee.Email, $"{{{index}}}", $"{{{index + 1}}}"));
            var statusObject = ParticipationStatusToEnum(attendee.ParticipationStatus);
            var roleObject = ParticipationRoleToEnum(attendee.Role);
            AttendeesParams.Add(statusObject);
            AttendeesParams.Add(roleObject);

            // Move to the next pair of indexes
            index += 2;
        }

        AttendeesFormat = string.Join(Environment.NewLine, items);
        // AttendeesParams is replaced by a new list each time, so its change is raised explicitly
        // here.
        RaisePropertyChanged(nameof(AttendeesParams));
    }

    /// <summary>
    /// status and role are placeholders, not values; when status is null or empty no bracket part
    /// is added, as for the organizer text. The name is dropped when it is empty or equals the
    /// email, ignoring case.
    /// </summary>
    private string CreateNameEmailText(string name, string email, string status, string role)
    {
        var statusPart = string.IsNullOrEmpty(status) ? string.Empty : $" ({role}, {status})";
        if (string.IsNullOrEmpty(name) || name.Equals(email, StringComparison.InvariantCultureIgnoreCase))
        {
            return $"{email}{statusPart}";
        }

        return $"{name} <{email}>{statusPart}";
    }

    /// <summary>
    /// Underscores become hyphens before the description lookup, so "NEEDS_ACTION" is looked up as
    /// "NEEDS-ACTION". A null status gives None.
    /// </summary>
    private Organizer.Common.Enums.ParticipationStatus ParticipationStatusToEnum(string status)
    {
        var parsed = OfficeSuite.Organizer.Common.Enums.ParticipationStatus.None;
        if (status != null)
        {
            parsed = EnumHelper.FromDescription<Organizer.Common.Enums.ParticipationStatus>(status.Replace("_", "-"));
        }

        return parsed;
    }

    /// <summary>
    /// Same conversion as for status: underscores become hyphens and a null role gives None.
    /// </summary>
    private static ParticipationRole ParticipationRoleToEnum(string role)
    {
        var parsed = ParticipationRole.None;
        if (role != null)
        {
            parsed = EnumHelper.FromDescription<ParticipationRole>(role.Replace("_", "-"));
        }

        return parsed;
    }

    /// <summary>
    /// Recomputes all derived state. It runs on the meeting events and can be called directly; when
    /// Event or MailAccount is null only the three resets below take effect.
    /// </summary>
    public void Sync()
    {
        ShowAddToCalendar = false;
        IsRecurrenceException = false;
        RecurrenceWhen = null;

        if (Event != null && MailAccount != null)
        {
            var recurrenceId = Event.GetRecurrenceId();

            //check if we have info for this occurrence, maybe we have in respond to for example
            var calendarEvent = application.GetMeetingInformation(MailAccount.Account, Event.Uid, recurrenceId, MailAccount.MailAddress);
            // When the lookup by the event's computed recurrence id finds nothing, the raw
            // RecurrenceId stored on the event is tried, and it becomes the id used from then on
            // if it finds the meeting.
            if (calendarEvent == null)
            {
                if (recurrenceId != Event.RecurrenceId)
                {
                    calendarEvent = application.GetMeetingInformation(MailAccount.Account, Event.Uid, Event.RecurrenceId, MailAccount.MailAddress);
                    if (calendarEvent != null)
                    {
                        recurrenceId = Event.RecurrenceId;
                    }
                }
            }

            // A non-zero id marks an occurrence of a series. It is flagged as a recurrence
            // exception even when no calendar copy was found, and the root event (id 0) is used to
            // describe the original time.
            if (recurrenceId != 0)
            {
                var rootEvent = application.GetMeetingInformation(MailAccount.Account, Event.Uid, 0, MailAccount.MailAddress);
                if (rootEvent != null)
                {
                    RecurrenceWhen = GetRecurrenceWhen(rootEvent, recurrenceId);
                }

                IsRecurrenceException = true;
            }

            // Runs before CompareEvents and SyncMethodSpecific so SenderAttendee, AttendeeFull and
            // IsSentFromYou are current for them.
            CheckSentFromYou();

            if (calendarEvent == null)
            {
                IsMissing = true;
                ShowMissing = true;
            }
            else
            {
                IsMissing = false;
                ShowMissing = false;
            }

            // CompareEvents and FillAttendees run before ClearData; the info messages are cleared
            // only after, so the change flags survive and the message list starts empty for the
            // steps that follow.
            CompareEvents(calendarEvent);
            FillAttendees();
            ShowAttendees = true;
            ClearData();
            SyncMethodSpecific(calendarEvent);

            // ShowMissing is read after SyncMethodSpecific, so a derived class that clears it also
            // skips the missing-reason check.
            if (ShowMissing)
            {
                CheckForMissingReasons();
            }

            CheckForTimeZoneConversion();
            AddGeneralInfoMessages();

            RaisePropertyChanged(nameof(When));
            RaisePropertyChanged(nameof(HasRecurrence));

            // Notifications are only created when a calendar copy exists; otherwise the previous
            // notification properties keep their values.
            if (calendarEvent != null)
            {
                var eventNotificationData = new EventNotificationData { Account = account, EventId = calendarEvent.Id, RecurrenceId = recurrenceId };
                CreateNotifications(eventNotificationData, calendarEvent);
            }
        }
    }

    /// <summary>
    /// Virtual so derived classes can build different notifications. The calendar copy's start is
    /// preferred for the selection, falling back to the invitation's local start or the default
    /// DateTime.
    /// </summary>
    protected virtual void CreateNotifications(EventNotificationData notificationData, ICalendarEvent calendarEvent)
    {
        ViewEventInCalendarNotification = new SelectEventNotification
        {
            Events = new List<EventNotificationData> { notificationData },
            StartDate = calendarEvent?.DtStart ?? Event.DtStartLocal.GetValueOrDefault()
        };

        OpenAppointmentEditorNotification = notificationData.GetEditEventNotification(RecurrencePreference.Choose);
        ProposeNewTimeNotification = notificationData.GetProposeEventNotification(RecurrencePreference.Choose);
    }

    private void CheckForTimeZoneConversion()
    {
        // Set by the local function below; once the start time zone produces a message, the end
        // time zone is not checked.
        var timeZoneConvertedToLocal = false;
        if (!string.IsNullOrEmpty(Event.StartTimeZone))
        {
            // For an occurrence of a series the master appointment's zone is used when one is
            // found; otherwise the invitation's own zone is used.
            if (IsRecurrenceException && TryGetMasterAppointment(out var masterAppointment))
            {
                ConvertTimeFromTimeZoneToLocal(masterAppointment.StartTimeZone);
            }
            else
            {
                ConvertTimeFromTimeZoneToLocal(Event.StartTimeZone);
            }
        }

        if (!timeZoneConvertedToLocal && !string.IsNullOrEmpty(Event.EndTimeZone))
        {
            if (IsRecurrenceException && TryGetMasterAppointment(out var masterAppointment))
            {
                ConvertTimeFromTimeZoneToLocal(masterAppointment.EndTimeZone);
            }
            else
            {
                ConvertTimeFromTimeZoneToLocal(Event.EndTimeZone);
            }
        }

        // Adds a message naming the zone's display name only when the zone resolved from the id
        // differs from the machine's local zone.
        void ConvertTimeFromTimeZoneToLocal(string timeZone)
        {
            var windowsTimeZone = timeZone.GetWindowsTimeZoneFromId();
            if (!TimeZoneInfo.Local.Equals(windowsTimeZone))
            {
                timeZoneConvertedToLocal = true;
                InfoMessages.Add(new InfoMessageData
                {
                    Icon = InfoIcon.Info,
                    Message = InfoMessage.AppointmentTimeZoneConvertedToLocalTime,
                    MessageType = InfoMessageType.Regular,
                    FormatParams = new List<object> { windowsTimeZone.DisplayName }
                });
            }
        }

        // Takes the first of the account's meetings with this Uid whose recurrence id is 0.
        bool TryGetMasterAppointment(out ICalendarEvent masterAppointment)
        {
            masterAppointment = application.GetMeetingInformation(MailAccount.Account, Event.Uid, MailAccount.MailAddress)
                .Where(e => e.GetRecurrenceId() == 0).FirstOrDefault();
            return masterAppointment != null;
        }
    }

    private void CheckForMissingReasons()
    {
        var accountSettings = application.GetAccount<ICalendarAccount>(account);

        // Without a calendar account the missing notice is kept, as in
        // AddGeneralInfoMessages.
        if (accountSettings?.ProcessMailInvitations == true)
        {
            // The comparison is false when the creation date is null, so no message is added then.
            // A message delivered before the account was created swaps the missing notice for the
            // received-before-account notice; IsMissing stays true.
            var deliveryDate = MailMessage.UtcDeliveryDate;
            var accountCreationDate = MailAccount?.Settings.AccountCreatedDateUTC;
            if (deliveryDate < accountCreationDate)
            {
                InfoMessages.Add(new InfoMessageData { Message = InfoMessage.ReceivedBeforeAccountAdded });
                ShowReceivedBeforeAccountCreated = true;
                ShowMissing = false;
            }
        }
    }

    /// <summary>
    /// Resets only the messages and the flags that SyncMethodSpecific and the later checks set
    /// again; ShowMissing and ShowAttendees are left as Sync set them.
    /// </summary>
    private void ClearData()
    {
        InfoMessages.Clear();
        Message.FormatParams.Clear();
        ShowMessage = false;
        ShowRequestButtons = false;
        ShowCounterButtons = false;
        ShowCurrentAndProposedTimes = false;
        ShowReceivedBeforeAccountCreated = false;
    }

    protected EmailAddress FromEmailAddress { get; }

    private void CheckSentFromYou()
    {
        // A sender without an address is matched as an empty string, which FindAttendee can match
        // only against an attendee whose trimmed email is empty.
        var address = FromEmailAddress?.Address ?? string.Empty;
        SenderAttendee = FindAttendee(Event.Attendees, address);
        if (Attendee != null)
        {
            AttendeeFull = GetAttendeeText(Attendee);
        }
        CheckIsSentFromYou(SenderAttendee);
    }

    /// <summary>
    /// The recurrence id is read as a tick count in UTC and turned into local time unless the root
    /// is all-day. The root's duration is applied to that start. If the invitation differs in
    /// all-day flag, start or duration, the original time is returned in parentheses, for example a
    /// 10:00 to 11:00 occurrence moved to 14:00 returns the 10:00 to 11:00 description in brackets;
    /// otherwise it returns an empty string.
    /// </summary>
    private string GetRecurrenceWhen(ICalendarEvent rootEvent, long recurrenceId)
    {
        var recurrenceDtStart = new DateTime(recurrenceId, DateTimeKind.Utc);
        var recurrenceEventDuration = TimeSpan.Zero;

        if (rootEvent != null)
        {
            if (!rootEvent.IsAllDay)
            {
                recurrenceDtStart = recurrenceDtStart.ToLocalTime();
            }

            if (rootEvent.DtStartLocal.HasValue &&
                rootEvent.DtEndLocal.HasValue)
            {
                recurrenceEventDuration = rootEvent.DtEndLocal.Value - rootEvent.DtStartLocal.Value;
            }
        }
        else if (Event.IsAllDay)
        {
            recurrenceEventDuration = TimeSpan.FromDays(1);
        }

        if (Event.IsAllDay != rootEvent.IsAllDay ||
            Event.DtStartLocal != recurrenceDtStart ||
            (recurrenceEventDuration != Event.DtEndLocal - Event.DtStartLocal))
        {
            return "(" + calendarEventDescriptor.GetWhenDescriptionShort(recurrenceDtStart,
                recurrenceDtStart.Add(recurrenceEventDuration),
                Event.IsAllDay,
                true) + ")";
        }

        return string.Empty;
    }

    /// <summary>
    /// Gives "Name &lt;email&gt;", or just the email when the name is empty or equals the email
    /// under a case-insensitive current-culture comparison.
    /// </summary>
    protected string GetAttendeeText(IAttendee attendee)
    {
        var attendeeText = attendee.CommonName + " <" + attendee.Email + ">";
        if (string.IsNullOrEmpty(attendee.CommonName) ||
            attendee.CommonName.Equals(attendee.Email, StringComparison.CurrentCultureIgnoreCase))
        {
            attendeeText = attendee.Email;
        }

        return attendeeText;
    }

    /// <summary>
    /// True only when the sender was found among the attendees and that attendee's email equals the
    /// account's address, ignoring case.
    /// </summary>
    private void CheckIsSentFromYou(IAttendee senderAttendee)
    {
        IsSentFromYou = senderAttendee != null &&
                        senderAttendee.Email.Equals(MailAccount?.MailAddress, StringComparison.InvariantCultureIgnoreCase);
    }

    /// <summary>
    /// Picks the attendee matching the sender's email, falling back to the first attendee. With no
    /// attendees Attendee becomes null and AttendeeFull keeps its previous text.
    /// </summary>
    protected void SetAttendeeToSenderOrFirst()
    {
        var senderAttendeeEmail = SenderAttendee?.Email;
        Attendee = Event.Attendees.FirstOrDefault(x => x.Email.Equals(senderAttendeeEmail, StringComparison.CurrentCultureIgnoreCase));
        if (Attendee == null)
        {
            Attendee = Event.Attendees.FirstOrDefault();
        }

        if (Attendee != null)
        {
            AttendeeFull = GetAttendeeText(Attendee);
        }
    }

    /// <summary>
    /// CurrentTime is always reset first. When the calendar copy lacks a start or end the method
    /// returns before HasCurrentTime is raised; a null copy leaves CurrentTime empty and raises it.
    /// </summary>
    protected void FillCurrentTime(ICalendarEvent currentEvent)
    {
        CurrentTime = string.Empty;
        if (currentEvent != null)
        {
            if (!currentEvent.DtStartLocal.HasValue || !currentEvent.DtEndLocal.HasValue)
            {
                return;
            }

            CurrentTime = GetDateFromToString(currentEvent);
        }

        RaisePropertyChanged(nameof(HasCurrentTime));
    }

    /// <summary>
    /// False when Comments is null, since the lifted comparison of null with 0 is false.
    /// </summary>
    public bool HasComments => Event.Comments?.Count > 0;

    public string Comment => GetFormattedComment(Event.Comments?.FirstOrDefault());

    /// <summary>
    /// Each double newline becomes one platform newline, then trailing newline characters and
    /// surrounding whitespace are trimmed; "Hi\n\nThanks\n" becomes "Hi", a newline, then "Thanks".
    /// </summary>
    private string GetFormattedComment(string comment)
    {
        var result = string.Empty;
        if (!string.IsNullOrEmpty(comment))
        {
            result = comment.Replace("\n\n", Environment.NewLine).TrimEnd(Environment.NewLine.ToCharArray()).Trim();
        }

        return result;
    }

    /// <summary>
    /// Maps your own reply status to a message; any status other than declined or tentative,
    /// including none, is shown as accepted.
    /// </summary>
    protected InfoMessage GetMailInfoMessageRespondedByYou(ParticipationStatus status)
    {
        return status switch
        {
            ParticipationStatus.Accepted => InfoMessage.InvitationAcceptedByYou,
            ParticipationStatus.Declined => InfoMessage.InvitationDeclinedByYou,
            ParticipationStatus.Tentative => InfoMessage.InvitationTentativelyAcceptedByYou,
            _ => InfoMessage.InvitationAcceptedByYou,
        };
    }
}
