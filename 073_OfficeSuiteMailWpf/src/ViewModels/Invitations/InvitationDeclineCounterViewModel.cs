/*
 * Shows a notice that the organizer declined a proposed new time, with the current and proposed
 * times side by side. The organizer sees the by-you wording, while any other user sees
 * CounterDeclined with the organizer's name as its format parameter. FillCurrentTime is handed the
 * calendar's currentEvent so the existing time can be shown next to the proposal.
 */
using QuareFen.Localization.Resources;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Mail.Wpf.ViewModels.Invitations
{
    public class InvitationDeclineCounterViewModel : InvitationViewModelBase
    {
        public InvitationDeclineCounterViewModel(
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
            if (!IsOrganizer)
            {
                // Only the attendee wording takes a parameter, so the organizer's name is added
                // just in this branch.
                Message.FormatParams.Add(Organizer);
            }

            Message.Message = IsOrganizer
                ? InfoMessage.CounterDeclinedByYou
                : InfoMessage.CounterDeclined;
            Message.Icon = InfoIcon.Declined;
            ShowMessage = true;

            ShowCurrentAndProposedTimes = true;
            ShowAttendees = false;
            FillCurrentTime(currentEvent);
        }

        /// <summary>
        /// Both checks return false, so no time or property change is reported for this message.
        /// </summary>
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
