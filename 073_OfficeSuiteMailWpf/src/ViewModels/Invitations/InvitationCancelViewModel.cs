/*
 * Shows a cancellation notice for a received meeting-cancellation message inside the mail view.
 * SyncMethodSpecific picks the wording by whether the current user is the organizer. It writes
 * into the message and flags that the base class holds alongside the event, attendee and account.
 * The two overrides return false, so this view reports no time or property changes.
 */
using QuareFen.Localization.Resources;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Mail.Wpf.ViewModels.Invitations
{
    public class InvitationCancelViewModel : InvitationViewModelBase
    {
        public InvitationCancelViewModel(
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
            Message.Icon = InfoIcon.Info;
            if (IsOrganizer)
            {
                Message.Message = InfoMessage.EventCancelledByYou;
                Message.MessageType = InfoMessageType.Regular;

            }
            else
            {
                // Attendees see who cancelled: the organizer is added as the format parameter for
                // the EventCancelled text, while the organizer's own wording needs no parameter.
                Message.FormatParams.Add(Organizer);
                Message.Message = InfoMessage.EventCancelled;
                Message.MessageType = InfoMessageType.Regular;
            }
            // Both flags are set unconditionally. The notice appears and the missing indicator is
            // hidden regardless of currentEvent, which this override never reads.
            ShowMissing = false;
            ShowMessage = true;
        }

        protected override bool CheckTimeChanges()
        {
            return false;
        }

        protected override bool CheckUpdatedAdditionalProperties()
        {
            return false;
        }
    }
}
