/*
 * Wraps an ISchedulerService so that new meetings can be served from a pool of pre-created
 * meetings held in an ITeamsMeetingCache. InitializeCache creates one meeting for each empty type.
 * CreateMeetingAsync takes a cached meeting, or asks the wrapped service for one when none is
 * left. It then starts a refill that it does not await. The refill builds a 30-day request and
 * saves the result. All other operations pass straight through to the wrapped service.
 */
using System;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Calendar.Meetings.Teams.Data;
using OfficeSuite.Calendar.Meetings.Teams.Interfaces;

namespace OfficeSuite.Calendar.Meetings.Teams.Services
{
    internal sealed class SchedulerServiceWithCache : ISchedulerServiceWithCache, ISchedulerService
    {
        /// <summary>
        /// Both types use 30 days, so a pre-created meeting's EndTime is 30 days after creation,
        /// and the file cache rejects it in its final 96 hours.
        /// </summary>
        private const int MeetingMeetNowCacheExpiryInDays = 30;
        private const int MeetingCacheExpiryInDays = 30;
        private readonly ILogger logger;
        private readonly ISchedulerService schedulerService;
        private readonly ITeamsMeetingCache cache;

        public SchedulerServiceWithCache(
            ISchedulerService schedulerService,
            ILogger logger,
            ITeamsMeetingCache cache)
        {
            this.schedulerService = schedulerService;
            this.logger = logger;
            this.cache = cache;
        }

        /// <summary>
        /// Both steps are awaited in turn. CreateAndCacheAsync logs its errors instead of throwing,
        /// so the MeetNow step still runs if the Scheduled one fails.
        /// </summary>
        public async Task InitializeCache()
        {
            if (this.cache.IsCacheEmpty(MeetingType.Scheduled))
            {
                this.logger.LogInfo("SchedulerServiceWithCache.InitializeCache: Teams cache initialization: Scheduled meeting not found in cache.");
                await this.CreateAndCacheAsync(MeetingType.Scheduled);
            }

            if (this.cache.IsCacheEmpty(MeetingType.MeetNow))
            {
                this.logger.LogInfo("SchedulerServiceWithCache.InitializeCache: Teams cache initialization: MeetNow meeting not found in cache.");
                await this.CreateAndCacheAsync(MeetingType.MeetNow);
            }
        }

        public async Task<MeetingMetadata> CreateMeetingAsync(MeetingRequest meetingRequest)
        {
            this.logger.LogInfo("CreateMeetingAsync: Looking for a cached meeting");
            // GetMeeting deletes whatever entry it picks, so each cached meeting is handed out at
            // most once. It yields null when that entry is unreadable or near expiry.
            MeetingMetadata cachedMeeting = this.cache.GetMeeting(meetingRequest.MeetingType);
            if (cachedMeeting == null)
            {
                this.logger.LogInfo("CreateMeetingAsync: Cache is empty. Calling main scheduler service");
                // Unlike in the background refill, errors from the wrapped service here propagate
                // to the caller.
                cachedMeeting = await this.schedulerService.CreateMeetingAsync(meetingRequest);
            }

            // Create and cache a meeting in a background thread
            this.CreateAndCacheAsync(meetingRequest.MeetingType).Forget(this.logger);

            // The refill runs on both hits and misses, so each call adds a replacement. On a hit,
            // only the request's MeetingType affects which meeting is returned.
            return cachedMeeting;
        }

        /// <summary>
        /// Only creation goes through the cache; this and the following members forward directly.
        /// </summary>
        public Task<bool> IsTeamsAccountAuthenticatedAsync()
        {
            return schedulerService.IsTeamsAccountAuthenticatedAsync();
        }

        public Task<System.Net.HttpStatusCode> DeleteMeetingAsync(Uri meetingUri)
        {
            return schedulerService.DeleteMeetingAsync(meetingUri);
        }

        public Task<MeetingMetadata> GetMeetingAsync(Uri meetingUri)
        {
            return schedulerService.GetMeetingAsync(meetingUri);
        }

        public Task<MeetingMetadata> UpdateMeetingAsync(Uri meetingUri, MeetingRequest meetingRequest)
        {
            return schedulerService.UpdateMeetingAsync(meetingUri, meetingRequest);
        }

        /// <summary>
        /// Exceptions are caught and logged, so the unawaited task started by CreateMeetingAsync
        /// never faults. SaveMeeting's bool result is ignored.
        /// </summary>
        private async Task CreateAndCacheAsync(MeetingType meetingType)
        {
            this.logger.LogInfo("CreateAndCacheAsync: Creating a new meeting in a background task");
            MeetingRequest request = new MeetingRequest
            {
                StartTime = DateTime.UtcNow,
                EndTime = DateTime.UtcNow.AddDays(meetingType == MeetingType.MeetNow ? MeetingMeetNowCacheExpiryInDays : MeetingCacheExpiryInDays),
                MeetingType = meetingType,
            };

            try
            {
                MeetingMetadata metadata = await this.schedulerService.CreateMeetingAsync(request);
                this.cache.SaveMeeting(metadata);
            }
            catch (Exception ex)
            {
                this.logger.LogError("CreateAndCacheAsync: Creating meeting failed with error: ", ex);
            }
        }
    }
}
