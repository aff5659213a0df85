/*
 * Presents a proposal of a new time from an attendee and lets the organizer accept or reject it.
 * SyncMethodSpecific compares the proposed times held in Event with the calendar's currentEvent.
 * That comparison chooses between an accepted-by-you notice and a proposal notice with counter
 * buttons. The two commands call the mail application and then update the message or resync.
 * IsRejectEnabled is the only state this class adds, and every sync resets it to true.
 */
using QuareFen.Localization.Resources;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using Prism.Commands;

namespace OfficeSuite.Mail.Wpf.ViewModels.Invitations
{
    public class InvitationCounterViewModel : InvitationViewModelBase
    {
        private bool isRejectEnabled;

        public DelegateCommand AcceptCounterCommand { get; set; }
        public DelegateCommand RejectCounterCommand { get; set; }

        public InvitationCounterViewModel(
            IMailMessageSummaryLight mailMessageViewModel,
            ICalendarEvent mailEvent,
            IAttendee attendee,
            OfficeSuite.Organizer.Common.Data.Account account,
            ICalendar calendar,
            IMailApplication application,
            ILocalizationService localizationService,
            IEventDescriptionFormatter eventDescriptionMetadataFilter,
            ICalendarEventDescriptor calendarEventDescriptor)
            : base(mailMessageViewModel, mailEvent, attendee, account, calendar, application, localizationService, eventDescriptionMetadataFilter, calendarEventDescriptor)
        {
            AcceptCounterCommand = new DelegateCommand(OnAcceptCounterExecuted);
            RejectCounterCommand = new DelegateCommand(OnRejectCounterExecuted);
        }

        protected override void SyncMethodSpecific(ICalendarEvent currentEvent)
        {
            // Defaults are set before the null check. When currentEvent is null, the view keeps
            // proposed times shown and rejection enabled, but sets no message.
            ShowAttendees = false;
            IsRejectEnabled = true;
            SetAttendeeToSenderOrFirst();
            ShowCurrentAndProposedTimes = true;

            if (currentEvent != null)
            {
                // The proposal counts as accepted when the calendar event already has the proposed
                // start, end, recurrence and all-day values and the user is the organizer.
                // Example: proposed 10:00–11:00 against a calendar entry at 10:00–11:00 shows
                // CounterAcceptedByYou; against 09:00–10:00 it falls to the proposal branch.
                if (Event.DtStartLocal == currentEvent.DtStartLocal &&
                    Event.DtEndLocal == currentEvent.DtEndLocal &&
                    Event.RecurrenceType == currentEvent.RecurrenceType &&
                    Event.IsAllDay == currentEvent.IsAllDay &&
                    IsOrganizer)
                {
                    ShowMessage = true;
                    ShowCurrentAndProposedTimes = false;
                    Message.Message = InfoMessage.CounterAcceptedByYou;
                    Message.Icon = InfoIcon.Info;
                }
                else
                {
                    ShowMessage = true;
                    Message.Icon = InfoIcon.Info;

                    if (!this.IsSentFromYou)
                    {
                        // The proposer's text is a format parameter only when someone else sent
                        // the proposal; the by-you message takes none.
                        Message.FormatParams.Add(this.AttendeeFull);
                    }

                    Message.Message = IsSentFromYou ? InfoMessage.InvitationNewTimeProposedByYou : InfoMessage.InvitationNewTimeProposed;

                    // Accept and reject buttons appear only for the organizer, and not once the
                    // event counts as rescheduled.
                    if (IsOrganizer && !IsRescheduled)
                    {
                        ShowCounterButtons = true;
                    }
                }

                DateShown = Event.DtStartLocal.Value;
                FillCurrentTime(currentEvent);
            }
        }

        protected override bool CheckTimeChanges()
        {
            return false;
        }

        protected override bool CheckUpdatedAdditionalProperties()
        {
            return false;
        }

        private void OnRejectCounterExecuted()
        {
            // The decline is sent only when an account and a sender address exist. The message
            // text and the disabled button below change either way.
            if (this.MailAccount != null)
            {
                if (FromEmailAddress?.Address != null)
                {
                    application.DeclineCounterProposal(MailAccount.Account, Event, FromEmailAddress.Address, FromEmailAddress.Name);
                }
            }

            Message.Message = InfoMessage.CounterDeclinedByYou;
            IsRejectEnabled = false;
        }

        private void OnAcceptCounterExecuted()
        {
            if (this.MailAccount != null)
            {
                if (Event.DtStartLocal != null)
                {
                    if (Event.DtEndLocal != null)
                    {
                        // The proposed times carried by Event are passed as the new times,
                        // together with its UID, recurrence id, attendee list and the account's
                        // own address.
                        application.AcceptCounter(MailAccount.Account
                            , Event.Uid
                            , Event.GetRecurrenceId()
                            , Event.DtStartLocal.Value
                            , Event.DtEndLocal.Value
                            , Event.Attendees
                            , MailAccount.MailAddress);
                    }
                }
            }
            // Sync is called whether or not AcceptCounter ran.
            Sync();
        }

        public bool IsRejectEnabled
        {
            get { return isRejectEnabled; }
            // The setter is private, so only the sync and reject paths change this value. A
            // notification is raised only when the value actually changes.
            private set
            {
                if (isRejectEnabled != value)
                {
                    isRejectEnabled = value;
                    RaisePropertyChanged(nameof(IsRejectEnabled));
                }
            }
        }
    }
}
