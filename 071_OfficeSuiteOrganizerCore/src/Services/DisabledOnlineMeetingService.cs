/*
 * Stands in for online meetings when that feature is off. It reports itself as not authenticated
 * and not active, and its create, get, update and delete calls finish at once with null or a zero
 * status code. Activate, Deactivate, InitializeCache and CreateMeetNowAsync do nothing. The only
 * real behavior is opening Microsoft Teams links: JoinMeeting and CreateChat filter or build a URL
 * and pass it through OpenTeamsUrl to TryExecuteUrl, which asks the operating system shell to open
 * it.
 */
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Core.ServiceInterfaces.Workers;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Organizer.Core.Services
{
    public class DisabledOnlineMeetingService : IOnlineMeetingService
    {
        private readonly ILogger logger;

        public DisabledOnlineMeetingService(ILogger logger)
        {
            this.logger = logger;
        }

        public bool IsAuthenticated => false;

        /// <summary>
        /// Never raised by this class, since its authentication state never changes.
        /// </summary>
        public event EventHandler<EventArgs> OnAuthenticationChanged;

        public bool IsActive { get => false; }

        public void Activate()
        {
        }

        public Task<OnlineMeetingMetadata> CreateMeetingAsync(OnlineMeetingRequest meetingRequest) => Task.FromResult((OnlineMeetingMetadata)null);

        public Task CreateMeetNowAsync(string organizer)
        {
            return Task.CompletedTask;
        }

        public void Deactivate()
        {
        }

        public Task<HttpStatusCode> DeleteMeetingAsync(Uri meetingUri) => Task.FromResult((HttpStatusCode)0);

        public Task<OnlineMeetingMetadata> GetMeetingAsync(Uri meetingUri) => Task.FromResult((OnlineMeetingMetadata)null);

        public Task InitializeCache()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Only URLs containing the Teams meetup-join path are opened; any other URL is ignored
        /// silently. meetingUrl must not be null, since Contains is called on it.
        /// </summary>
        public void JoinMeeting(string meetingUrl)
        {
            if (meetingUrl.Contains("teams.microsoft.com/l/meetup-join/"))
            {
                OpenTeamsUrl(meetingUrl);
            }
        }

        /// <summary>
        /// Example: participants p1 and p2 with topic "Q&amp;A" give
        /// users=p1,p2&amp;topicName=Q%26A. Participants are joined unchanged and only the topic is
        /// escaped; a null topic becomes an empty topicName.
        /// </summary>
        public void CreateChat(IEnumerable<string> participants, string topic)
        {
            string participantsString = string.Join(",", participants);
            string url = $"https://teams.microsoft.com/l/chat/0/0?users={participantsString}&topicName={Uri.EscapeDataString(topic ?? string.Empty)}";
            OpenTeamsUrl(url);
        }

        public Task<OnlineMeetingMetadata> UpdateMeetingAsync(Uri meetingUri, OnlineMeetingRequest meetingRequest) => Task.FromResult((OnlineMeetingMetadata)null);

        public string NormalizeJoinUrl(string joinUrl)
        {
            return joinUrl;
        }

        /// <summary>
        /// UseShellExecute lets the OS pick the handler registered for the URL, such as a browser
        /// or the Teams app. No exception escapes: the two native error codes in the filter are
        /// logged as Teams seeming not installed, anything else as an unexpected error, and false
        /// is returned.
        /// </summary>
        private bool TryExecuteUrl(string url)
        {
            bool success = false;
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                });
                success = true;
            }
            catch (System.ComponentModel.Win32Exception ex) when (ex.NativeErrorCode == 1155 || ex.NativeErrorCode == unchecked((int)0x800401F5))
            {
                logger.LogWarn($"{nameof(DisabledOnlineMeetingService)}.{nameof(TryExecuteUrl)}: It seems like Microsoft Teams is not installed.");
            }
            catch (Exception ex)
            {
                logger.LogWarn($"{nameof(DisabledOnlineMeetingService)}.{nameof(TryExecuteUrl)}: Unexpected error occurred when launching url {url}.\n Exception:", ex);
            }

            return success;
        }

        private void OpenTeamsUrl(string url)
        {
            logger.LogInfo($"{nameof(DisabledOnlineMeetingService)}.{nameof(OpenTeamsUrl)}: Trying to execute using browser url");
            // The success flag is dropped, so callers get no signal when nothing opened.
            this.TryExecuteUrl(url);
        }
    }
}
