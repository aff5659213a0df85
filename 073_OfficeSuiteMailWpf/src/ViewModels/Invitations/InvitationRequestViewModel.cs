using OfficeSuite.Framework;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Extensions;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.ViewModels;
using Prism.Commands;

namespace OfficeSuite.Mail.Wpf.ViewModels.Invitations;

public class InvitationRequestViewModel : InvitationViewModelBase
{
    private readonly ILogger logger;
    private readonly IAddressBookService addressBookService;

    public InvitationRequestViewModel(
        IMailMessageSummaryLight mailMessageViewModel, ICalendarEvent mailEvent, IAttendee attendee,
        ILogger logger, Account account, IAddressBookService addressBookService,
        ICalendar calendar, IMailApplication application, ILocalizationService localizationService,
        IEventDescriptionFormatter eventDescriptionMetadataFilter,
        ICalendarEventDescriptor calendarEventDescriptor)
        : base(mailMessageViewModel, mailEvent, attendee, account, calendar, application, localizationService,
              eventDescriptionMetadataFilter, calendarEventDescriptor)
    {
        this.logger = logger;
        this.addressBookService = addressBookService;

        AcceptInvitationCommand = new DelegateCommand<bool?>(OnAcceptInvitationExecuted);
        TentativeInvitationCommand = new DelegateCommand<bool?>(OnTentativeInvitationCommandExecuted);
        DeclineInvitationCommand = new DelegateCommand<bool?>(OnDeclineInvitationExecuted);
    }

    public DelegateCommand<bool?> AcceptInvitationCommand { get; set; }

    public DelegateCommand<bool?> TentativeInvitationCommand { get; set; }

    public DelegateCommand<bool?> DeclineInvitationCommand { get; set; }

    protected override void SyncMethodSpecific(ICalendarEvent currentEvent)
    {
        var calendarAccount = application.GetAccount<Calendar.Core.ICalendarAccount>(account);
        if (calendarAccount == null)
            return;

        if (currentEvent != null)
        {
            // The status is reset before the lookup, so an event without a matching attendee reads
            // as None and all three answers stay enabled.
            currentStatus = ParticipationStatus.None;
            var mailAttendee = FindAttendee(currentEvent.Attendees, MailAccount?.MailAddress ?? string.Empty);

            if (mailAttendee != null)
            {
                currentStatus = EnumHelper.FromDescription<ParticipationStatus>(mailAttendee.ParticipationStatus);
            }

            // The organizer gets only the info message and returns before the buttons are enabled,
            // so none of the answer controls are set for their own invitation.
            if (IsOrganizer)
            {
                ShowMessage = true;
                Message.Message = OfficeSuite.Organizer.Wpf.Enums.InfoMessage.YouAreOrganizerNoActionRequired;
                Message.Icon = OfficeSuite.Organizer.Wpf.Enums.InfoIcon.Info;
                Message.MessageType = OfficeSuite.Organizer.Wpf.Enums.InfoMessageType.Regular;

                return;
            }

            // All three buttons are enabled first, then the one matching the saved answer is
            // turned off, so at most one is ever disabled.
            IsAcceptEnabled = IsDeclineEnabled = IsTentativeEnabled = true;
            switch (currentStatus)
            {
                case ParticipationStatus.Accepted:
                    IsAcceptEnabled = false;
                    break;
                case ParticipationStatus.Tentative:
                    IsTentativeEnabled = false;
                    break;
                case ParticipationStatus.Declined:
                    IsDeclineEnabled = false;
                    break;
            }

            // One disabled button means an answer is already on record, so that answer's icon and
            // text are shown instead of the owner hint.
            if (!IsAcceptEnabled || !IsTentativeEnabled || !IsDeclineEnabled)
            {
                ShowMessage = true;
                Message.Icon = GetIconForStatus(currentStatus);
                FillMessageForStatus(currentStatus);
            }
            else if (!IsRescheduled && !IsSentFromYou && !IsMissing)
            {
                Message.Icon = OfficeSuite.Organizer.Wpf.Enums.InfoIcon.Info;
                Message.Message = OfficeSuite.Organizer.Wpf.Enums.InfoMessage.PleaseRespond;
                ShowMessage = true;
            }

            if (!IsRescheduled && !IsSentFromYou)
            {
                ShowRequestButtons = true;
            }

            if (calendarAccount.ProcessMailInvitations)
            {
                // Only an invitation delivered before the account's recorded creation date, whose
                // calendar copy is older than the version in the mail, is flagged as not applied
                // yet. If the account has no mail account, the lifted comparison with null is
                // false and the block is skipped.
                if (MailMessage.UtcDeliveryDate < MailAccount?.Settings.AccountCreatedDateUTC
                    && Event.LastModifiedLocal > currentEvent.LastModifiedLocal)
                {
                    ShowReceivedBeforeAccountCreated = true;
                    ShowAddToCalendar = calendarAccount.Settings.CanAddToCalendarFromInbox;
                    // The answer buttons are hidden here even if they were turned on above,
                    // because this check comes later and overrides them. Moving it earlier would
                    // let the buttons show again.
                    ShowRequestButtons = false;
                    IsUpdateNotAppliedYet = true;
                }
            }
        }
        else if (!IsRecurrenceException)
        {
            ShowAddToCalendar = calendarAccount.Settings.CanAddToCalendarFromInbox;
        }
    }

    public bool IsAcceptEnabled
    {
        get => isAcceptEnabled;
        private set
        {
            if (isAcceptEnabled != value)
            {
                isAcceptEnabled = value;
                RaisePropertyChanged(nameof(IsAcceptEnabled));
            }
        }
    }

    public bool IsDeclineEnabled
    {
        get => isDeclineEnabled;
        private set
        {
            if (isDeclineEnabled != value)
            {
                isDeclineEnabled = value;
                RaisePropertyChanged(nameof(IsDeclineEnabled));
            }
        }
    }

    public bool IsTentativeEnabled
    {
        get => isTentativeEnabled;
        private set
        {
            if (isTentativeEnabled != value)
            {
                isTentativeEnabled = value;
                RaisePropertyChanged(nameof(IsTentativeEnabled));
            }
        }
    }

    private void FillMessageForStatus(ParticipationStatus status)
    {
        Message.Message = GetMailInfoMessageRespondedByYou(status);
    }

    private OfficeSuite.Organizer.Wpf.Enums.InfoIcon GetIconForStatus(ParticipationStatus status) =>
        status switch
        {
            ParticipationStatus.Accepted => OfficeSuite.Organizer.Wpf.Enums.InfoIcon.Accepted,
            ParticipationStatus.Tentative => OfficeSuite.Organizer.Wpf.Enums.InfoIcon.Tentative,
            ParticipationStatus.Declined => OfficeSuite.Organizer.Wpf.Enums.InfoIcon.Declined,
            _ => OfficeSuite.Organizer.Wpf.Enums.InfoIcon.None
        };

    public ParticipationStatus ResponseStatus
    {
        get => responseStatus;
        set
        {
            if (responseStatus != value)
            {
                responseStatus = value;
                RaisePropertyChanged(nameof(ResponseStatus));
            }
        }
    }

    protected override void CreateNotifications(EventNotificationData notificationData, ICalendarEvent calendarEvent)
    {
        this.notificationData = notificationData;

        InvitationResponseViewModel = new InvitationResponseViewModel(notificationData);
        // This runs before the base call, so the response view model starts from the answer read
        // during the last sync.
        InvitationResponseViewModel.SetCurrentResponse(currentStatus.ToInviteeStateType(), notificationData);

        base.CreateNotifications(notificationData, calendarEvent);
    }

    private void OnTentativeInvitationCommandExecuted(bool? sendResponse)
    {
        if (MailAccount != null && notificationData != null)
        {
            // A null argument skips the mail-side update. Any non-null value, false included,
            // updates the message. Only true asks the calendar call to send a reply.
            if (sendResponse != null)
            {
                // Tentative reuses the accept path with the flag set to true, and the accept
                // handler passes false.
                MailAccount.AcceptInvitation([MailMessage], true);
            }

            // The guard has already checked MailAccount for null, so the null-forgiving operator
            // only quiets the compiler.
            application.TentativeAcceptInvitationByEventId(MailAccount!.Account, notificationData.EventId, notificationData.RecurrenceId, sendResponse != null && sendResponse.Value);

            AddOrganizerToAddressBook();
        }

        // Sync runs even when the guard fails, so the buttons and message are refreshed in every
        // case.
        Sync();
    }

    private void OnDeclineInvitationExecuted(bool? sendResponse)
    {
        if (MailAccount != null && notificationData != null)
        {
            if (sendResponse != null)
            {
                MailAccount.DeclineInvitation([MailMessage]);
            }

            application.DeclineInvitationByEventId(MailAccount!.Account, notificationData.EventId, notificationData.RecurrenceId, sendResponse != null && sendResponse.Value);

            AddOrganizerToAddressBook();
        }

        Sync();
    }

    public InvitationResponseViewModel InvitationResponseViewModel
    {
        get => invitationResponseViewModel;
        set => SetProperty(ref invitationResponseViewModel, value);
    }

    private void OnAcceptInvitationExecuted(bool? sendResponse)
    {
        if (MailAccount != null && notificationData != null)
        {
            if (sendResponse != null)
            {
                MailAccount.AcceptInvitation([MailMessage], false);
            }

            application.AcceptInvitationByEventId(MailAccount!.Account, notificationData.EventId, notificationData.RecurrenceId, sendResponse != null && sendResponse.Value);

            AddOrganizerToAddressBook();
        }

        Sync();
    }

    /// <summary>
    /// The organizer is saved under the account's own address book with its display name. Without
    /// an organizer nothing is saved.
    /// </summary>
    private void AddOrganizerToAddressBook()
    {
        if (Event.Organizer != null)
        {
            addressBookService.SaveMailAddresses(MailAccount!.Account, [
                new OfficeSuite.Organizer.Wpf.ViewModels.RecipientViewModel(Event.Organizer.Email)
                {
                    Name = Event.Organizer.CommonName
                }
            ]);
        }
    }


    private OfficeSuite.Organizer.Common.Enums.ParticipationStatus currentStatus;
    private OfficeSuite.Organizer.Wpf.Models.Notifications.EventNotificationData notificationData;
    private bool isAcceptEnabled;
    private bool isDeclineEnabled;
    private bool isTentativeEnabled;
    private OfficeSuite.Organizer.Common.Enums.ParticipationStatus responseStatus;
    private OfficeSuite.Organizer.Wpf.ViewModels.InvitationResponseViewModel invitationResponseViewModel;
}
