/*
 * Shows how an attendee answered an invitation, based on a reply message. SyncMethodSpecific first
 * settles which attendee the reply is about, falling back to the sender's entry or the first
 * attendee. It then reads that attendee's participation status. Only Accepted, Declined and
 * Tentative produce a notice, with an icon and wording picked by the private mapping helpers and
 * by whether the user sent the reply.
 */
using QuareFen.Localization.Resources;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using System;
using System.Linq;

namespace OfficeSuite.Mail.Wpf.ViewModels.Invitations
{
    public class InvitationReplyViewModel : InvitationViewModelBase
    {
        public InvitationReplyViewModel(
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
        }

        protected override void SyncMethodSpecific(ICalendarEvent currentEvent)
        {
            base.ShowAttendees = false;
            // Attendees and description changes are switched off before the attendee is chosen, so
            // this view shows only the response notice.
            base.IsDescriptionChanged = false;

            base.SetAttendeeToSenderOrFirst();

            // When no attendee was picked from the sender, the attendee whose e-mail matches the
            // sender's is used, compared case-insensitively under the current culture; otherwise
            // the first attendee is used. With no attendees at all, Attendee stays null and no
            // message is produced.
            if (Attendee == null)
            {
                // The user-not-attendee flag starts true and is cleared only if the chosen address
                // also appears among the calendar's current attendees.
                IsUserNotAttendeeIgnored = true;
                Attendee = Event.Attendees.FirstOrDefault(x => x.Email.Equals(SenderAttendee.Email, StringComparison.CurrentCultureIgnoreCase)) ??
                           Event.Attendees.FirstOrDefault();
                if (Attendee != null)
                {
                    AttendeeFull = GetAttendeeText(Attendee);
                }

                if (currentEvent != null && Attendee != null)
                {
                    IAttendee currentAttendee = this.FindAttendee(currentEvent.Attendees, Attendee.Email);
                    if (currentAttendee != null)
                    {
                        IsUserNotAttendeeIgnored = false;
                    }
                }
            }

            if (Attendee != null)
            {
                // The stored status text is parsed into ParticipationStatus. Any status other than
                // the three reply values leaves ShowMessage and the message untouched.
                ParticipationStatus status = EnumHelper.FromDescription<ParticipationStatus>(Attendee.ParticipationStatus);

                if (status == ParticipationStatus.Accepted ||
                    status == ParticipationStatus.Declined ||
                    status == ParticipationStatus.Tentative)
                {
                    ShowMessage = true;
                    Message.Icon = GetIconForStatus(status);

                    FillMessageForStatus(status, IsSentFromYou);
                }
            }
        }

        protected override bool CheckUpdatedAdditionalProperties()
        {
            return false;
        }

        private void FillMessageForStatus(ParticipationStatus status, bool isFromYou)
        {
            // Format parameters are added in order, responder's text first and the status word
            // second, to fill the InvitationResponded text. A reply sent by the user takes
            // neither, because its message is chosen per status instead.
            if (!this.IsSentFromYou)
            {
                Message.FormatParams.Add(this.AttendeeFull);
            }

            if (!this.IsSentFromYou)
            {
                Message.FormatParams.Add(ConvertStatusToParam(status));
            }

            Message.Message = IsSentFromYou ? GetMailInfoMessageRespondedByYou(status) : InfoMessage.InvitationResponded;
        }

        /// <summary>
        /// Maps the three reply statuses to their message parameter; any other status gives None.
        /// </summary>
        private InfoMessageParam ConvertStatusToParam(ParticipationStatus status)
        {
            switch (status)
            {
                case ParticipationStatus.Accepted:
                    return InfoMessageParam.Accepted;
                case ParticipationStatus.Tentative:
                    return InfoMessageParam.Tentative;
                case ParticipationStatus.Declined:
                    return InfoMessageParam.Declined;
            }

            return InfoMessageParam.None;
        }

        /// <summary>
        /// Maps the three reply statuses to their icon; any other status gives None, though only
        /// the three mapped ones reach this call.
        /// </summary>
        private InfoIcon GetIconForStatus(ParticipationStatus status)
        {
            switch (status)
            {
                case ParticipationStatus.Accepted:
                    return InfoIcon.Accepted;
                case ParticipationStatus.Tentative:
                    return InfoIcon.Tentative;
                case ParticipationStatus.Declined:
                    return InfoIcon.Declined;
            }

            return InfoIcon.None;
        }
    }
}
