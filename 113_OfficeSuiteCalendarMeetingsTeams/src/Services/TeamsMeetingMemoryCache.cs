/*
 * Keeps at most one meeting of each kind in memory: one slot for MeetNow meetings and one shared
 * by every other meeting type. SaveMeeting overwrites the matching slot. GetMeeting reads that
 * slot under a shared lock, then returns null for entries that have already ended or are inside
 * the renewal window. Rejected entries stay stored, so IsCacheEmpty still reports them as present.
 */
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Calendar.Meetings.Teams.Data;
using OfficeSuite.Calendar.Meetings.Teams.Interfaces;

namespace OfficeSuite.Calendar.Meetings.Teams.Services
{
    internal class TeamsMeetingMemoryCache : ITeamsMeetingCache
    {
        private MeetingMetadata cachedMeeting;
        private MeetingMetadata cachedMeetNow;
        private readonly ILogger logger;
        /// <summary>
        /// Hours before EndTime at which a cached meeting stops being served; a meeting ending
        /// exactly 96 hours from now is already rejected, while one ending 97 hours from now is
        /// still returned.
        /// </summary>
        private const int CacheRenewalStartTimeBeforeExpiry = 96;
        private object objLock = new();

        public TeamsMeetingMemoryCache(ILogger logger)
        {
            this.logger = logger;
        }

        public MeetingMetadata GetMeeting(MeetingType meetingType)
        {
            MeetingMetadata meetingMetadata;
            // Only the slot read is locked; validation and logging run on the local copy after the
            // lock is released.
            lock (objLock)
            {
                meetingMetadata = meetingType == MeetingType.MeetNow ? cachedMeetNow : cachedMeeting;
            }

            if (meetingMetadata != null && !ValidateCachedMeeting(meetingMetadata))
            {
                meetingMetadata = null;
            }

            return meetingMetadata;
        }

        public bool SaveMeeting(MeetingMetadata metadata)
        {
            lock (objLock)
            {
                if (metadata.MeetingType == MeetingType.MeetNow)
                {
                    cachedMeetNow = metadata;
                }
                else
                {
                    cachedMeeting = metadata;
                }
            }
            
            // Always succeeds, and any earlier meeting of the same kind is replaced.
            return true;
        }

        private bool ValidateCachedMeeting(MeetingMetadata meetingMetadata)
        {
            var isValid = true;

            logger.LogInfo($"{nameof(TeamsMeetingMemoryCache)}.{nameof(ValidateCachedMeeting)}: Fetched meeting with join url: "+meetingMetadata.Links.Join+" from cache");

            // Expired Meeting Check
            if (meetingMetadata.EndTime <= DateTime.UtcNow)
            {
                logger.LogWarn($"{nameof(TeamsMeetingMemoryCache)}.{nameof(ValidateCachedMeeting)}: Cached meeting has expired. " +
                               $"{nameof(MeetingMetadata.EndTime)}={meetingMetadata.EndTime},{nameof(MeetingMetadata.StartTime)}={meetingMetadata.StartTime}");
                isValid = false;
            }
            else if (meetingMetadata.EndTime.AddHours(-CacheRenewalStartTimeBeforeExpiry) <= DateTime.UtcNow)
            {
                isValid = false;
                // Logging Near Expiry Message
                logger.LogInfo($"{nameof(TeamsMeetingMemoryCache)}.{nameof(ValidateCachedMeeting)}: Cached meeting is nearing expiry. " +
                               $"{nameof(MeetingMetadata.EndTime)}={meetingMetadata.EndTime},{nameof(MeetingMetadata.StartTime)}={meetingMetadata.StartTime}");
            }
            
            return isValid;
        }
        
        /// <summary>
        /// Checks the raw slot without the lock or expiry validation, so a stale meeting that
        /// GetMeeting would reject still counts as present.
        /// </summary>
        public bool IsCacheEmpty(MeetingType meetingType) => meetingType == MeetingType.MeetNow ? cachedMeetNow == null : cachedMeeting == null;
    }
}
