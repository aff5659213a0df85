/*
 * Declares the invitation contract, which works on iCal.NET CalendarEvent components and on stored
 * event datasets. The Process methods take request, reply and cancel event collections; only the
 * request path returns a result, and only the reply path also takes the sender. The Create methods
 * build EmailData for cancels, requests and counter proposals, and for counter declines. Updates
 * are built from a DatasetCrystallizedState rather than from a dataset.
 */
using Ical.Net.CalendarComponents;
using OfficeSuite.Calendar.Core.Data;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Core.Sync.Data;
using OfficeSuite.Organizer.Core;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Core.ServiceInterfaces
{
    public interface IInvitationsService
    {
        ProcessInvitationResult ProcessRequestInvitation(IEnumerable<CalendarEvent> events);

        void ProcessReplyInvitation(IEnumerable<CalendarEvent> events, string sender);

        void ProcessCancelInvitation(IEnumerable<CalendarEvent> events);

        EmailData CreateDeclineCounter(CalendarEvent iCalEvent, string comment, string proposerEmail, string proposerDisplayName, string accountEmail);

        EmailData CreateCounterProposalEmailData(string componentIdentifier, ulong folderId, long newStartTime, long newEndTime, long recurrenceId);

        IEnumerable<EmailData> CreateCancelInvitationEmailData(EventDataset eventDataset);

        EmailData CreateRequestInvitationEmailData(EventDataset eventDataset);

        IEnumerable<EmailData> CreateUpdateInvitationEmailData(DatasetCrystallizedState crystallizedState);
    }
}
