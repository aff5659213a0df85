/*
 * Stores pre-created Teams meetings as one JSON file each, in a Scheduled folder and a MeetNow
 * folder under the configured cache directory. SaveMeeting writes a new uniquely named file.
 * GetMeeting removes one file, reads it, and returns the meeting only if its EndTime is more than
 * 96 hours away. File system and parse errors are logged and turned into empty, null or false
 * results rather than thrown.
 */
using System;
using System.IO;
using System.Linq;
using QuareFen.Core.Contracts.Interfaces;
using Newtonsoft.Json;
using OfficeSuite.Calendar.Meetings.Teams.Data;
using OfficeSuite.Calendar.Meetings.Teams.Interfaces;
using OfficeSuite.Organizer.Configuration;

namespace OfficeSuite.Calendar.Meetings.Teams.Services
{
    internal class TeamsMeetingFileCache : ITeamsMeetingCache
    {
        /// <summary>
        /// For a 30-day meeting, 720 − 96 = 624 hours. A meeting created at hour 0 is therefore
        /// served only until about day 26.
        /// </summary>
        private const int CacheRenewalStartTimeBeforeExpiry = 96; // In hours
        private readonly ILogger logger;
        private readonly string cacheDir;
        private readonly string meetNowCacheDir;

        public TeamsMeetingFileCache(ILogger logger, IGlobalSettings globalSettings)
        {
            this.logger = logger;
            // Every MeetingType other than MeetNow uses this Scheduled folder, here and in the
            // lookups below.
            this.cacheDir = Path.Combine(globalSettings.CacheDirectory, "Teams\\Scheduled");
            this.meetNowCacheDir = Path.Combine(globalSettings.CacheDirectory, "Teams\\MeetNow");

            if (!Directory.Exists(this.cacheDir))
            {
                Directory.CreateDirectory(this.cacheDir);
            }

            if (!Directory.Exists(this.meetNowCacheDir))
            {
                Directory.CreateDirectory(this.meetNowCacheDir);
            }
        }

        /// <summary>
        /// Returns true when enumeration fails, so an unreadable folder counts as empty. GetMeeting
        /// then returns null, and InitializeCache tries to create a meeting.
        /// </summary>
        public bool IsCacheEmpty(MeetingType meetingType)
        {
            bool empty = true;
            try
            {
                var cacheDir = meetingType == MeetingType.MeetNow ? this.meetNowCacheDir : this.cacheDir;
                empty = !new DirectoryInfo(cacheDir).EnumerateFiles().Any();
            }
            catch (Exception ex)
            {
                this.logger.LogError("TeamsMeetingFileCache.IsCacheEmpty: failed with an error:", ex);
            }

            return empty;
        }

        public MeetingMetadata GetMeeting(MeetingType meetingType)
        {
            MeetingMetadata retVal = null;
            FileInfo fInfo = null;

            if (!this.IsCacheEmpty(meetingType))
            {
                try
                {
                    var cacheDir = meetingType == MeetingType.MeetNow ? this.meetNowCacheDir : this.cacheDir;
                    // Takes whichever file the file system lists first. That order is not
                    // guaranteed, so entries are not picked by age.
                    fInfo = new DirectoryInfo(cacheDir).EnumerateFiles().First();
                    retVal = ReadCachedMeeting(fInfo);
                }
                catch (Exception ex)
                {
                    retVal = null;
                    this.logger.LogError("TeamsMeetingFileCache.GetMeeting: Failed with an error:", ex);
                }
                finally
                {
                    // Delete the fileInfo
                    if (fInfo != null && fInfo.Exists)
                    {
                        // Deletion runs even when reading failed, so a corrupt file is dropped
                        // instead of breaking every later lookup. An exception from Delete itself
                        // is not caught here.
                        logger.LogInfo($"TeamsMeetingFileCache.GetMeeting: Deleting {fInfo.Name} from cache");
                        fInfo.Delete();
                    }
                }

                // Validation runs after the file is already gone, so a stale meeting is discarded
                // rather than kept.
                if (retVal != null && !ValidateCachedMeeting(retVal))
                {
                    retVal = null;
                }
            }

            return retVal;
        }

        public bool SaveMeeting(MeetingMetadata metadata)
        {
            bool retVal = false;

            try
            {
                var cacheDir = metadata.MeetingType == MeetingType.MeetNow ? this.meetNowCacheDir : this.cacheDir;
                // A fresh GUID name with FileMode.CreateNew means no save overwrites another. If
                // the name exists, CreateNew throws, which ends as a false return.
                string filePath = Path.Combine(cacheDir, Guid.NewGuid().ToString());
                using (var fStream = new FileStream(filePath, FileMode.CreateNew, FileAccess.Write))
                using (StreamWriter writer = new StreamWriter(fStream))
                {
                    var serializer = new JsonSerializer();
                    serializer.Serialize(writer, metadata);
                }

                retVal = true;
            }
            catch (Exception ex)
            {
                this.logger.LogError("TeamsMeetingFileCache.SaveMeeting: Failed with an error: ", ex);
            }

            return retVal;
        }

        /// <summary>
        /// The null and missing-file checks throw rather than return null. GetMeeting's catch turns
        /// them into a null result.
        /// </summary>
        private MeetingMetadata ReadCachedMeeting(FileInfo fInfo)
        {
            MeetingMetadata retVal = null;

            if (fInfo == null)
            {
                throw new ArgumentNullException(nameof(fInfo));
            }

            if (!fInfo.Exists)
            {
                throw new FileNotFoundException(nameof(fInfo));
            }

            this.logger.LogInfo($"TeamsMeetingFileCache.ReadCachedMeeting: Cached meeting {fInfo.Name} found. Reading it");

            using (var fStream = fInfo.OpenRead())
            using (StreamReader reader = new StreamReader(fStream))
            {
                retVal = JsonConvert.DeserializeObject<MeetingMetadata>(reader.ReadToEnd());
                // If the JSON yields null or has no Links, this line throws, and GetMeeting logs
                // the error and returns null.
                this.logger.LogInfo($"{nameof(TeamsMeetingFileCache)}.{nameof(ReadCachedMeeting)}: Fetched meeting with join url: {retVal.Links.Join} from cache");
            }

            return retVal;
        }

        /// <summary>
        /// Example: an EndTime of now + 3 days fails the second check, because EndTime − 96h is a
        /// day in the past, while now + 5 days passes. Both checks compare against DateTime.UtcNow.
        /// </summary>
        private bool ValidateCachedMeeting(MeetingMetadata meetingMetadata)
        {
            bool retVal = true;
            // Cached meetings will be returned if they pass the following validations.
            if (meetingMetadata.EndTime <= DateTime.UtcNow)
            {
                this.logger.LogWarn($"{nameof(TeamsMeetingFileCache)}.{nameof(ValidateCachedMeeting)}: Cached meeting has expired. EndTime={meetingMetadata.EndTime},StartTime={meetingMetadata.StartTime}");
                retVal = false; // Meeting should not be in cache
            }
            else if (meetingMetadata.EndTime.AddHours(-CacheRenewalStartTimeBeforeExpiry) <= DateTime.UtcNow)
            {
                // Cache has not expired but close to it
                retVal = false;
                this.logger.LogInfo($"{nameof(TeamsMeetingFileCache)}.{nameof(ValidateCachedMeeting)}: Cached meeting is nearing expiry. EndTime={meetingMetadata.EndTime},StartTime={meetingMetadata.StartTime}");
            }

            return retVal;
        }
    }
}
