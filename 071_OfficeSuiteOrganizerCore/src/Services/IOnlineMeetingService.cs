/*
 * Combines worker activation with online meeting operations. Chats and instant meetings are
 * created from participant or organizer strings. Scheduled meetings are created, read, updated and
 * deleted by Uri; the meeting calls return OnlineMeetingMetadata, while deletion returns only the
 * HTTP status code. Authentication state is exposed with a change event, and the cache is
 * initialized asynchronously.
 */
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces.Workers;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Services
{
    public interface IOnlineMeetingService : IWorkerService, IActivatable
    {
        void CreateChat(IEnumerable<string> participants, string topic);
        Task CreateMeetNowAsync(string organizer);
        Task<OnlineMeetingMetadata> CreateMeetingAsync(OnlineMeetingRequest meetingRequest);
        Task<OnlineMeetingMetadata> GetMeetingAsync(Uri meetingUri);
        Task<OnlineMeetingMetadata> UpdateMeetingAsync(Uri meetingUri, OnlineMeetingRequest meetingRequest);
        Task<HttpStatusCode> DeleteMeetingAsync(Uri meetingUri);
        string NormalizeJoinUrl(string joinUrl);
        void JoinMeeting(string meetingUrl);
        bool IsAuthenticated { get; }
        event EventHandler<EventArgs> OnAuthenticationChanged;
        Task InitializeCache();
    }
}
