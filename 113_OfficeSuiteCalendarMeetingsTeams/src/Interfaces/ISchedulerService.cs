namespace OfficeSuite.Calendar.Meetings.Teams.Interfaces
{
    using System;
    using System.Net;
    using System.Threading.Tasks;
    using OfficeSuite.Calendar.Meetings.Teams.Data;

    /// <summary>
    /// Defines the meeting operations of the scheduler service.
    /// </summary>
    public interface ISchedulerService
    {
        Task<MeetingMetadata> CreateMeetingAsync(MeetingRequest meetingRequest);

        Task<MeetingMetadata> GetMeetingAsync(Uri meetingUri);

        Task<MeetingMetadata> UpdateMeetingAsync(Uri meetingUri, MeetingRequest meetingRequest);

        Task<HttpStatusCode> DeleteMeetingAsync(Uri meetingUri);

        Task<bool> IsTeamsAccountAuthenticatedAsync();
    }
}
