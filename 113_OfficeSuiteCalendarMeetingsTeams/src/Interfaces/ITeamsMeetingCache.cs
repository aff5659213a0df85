namespace OfficeSuite.Calendar.Meetings.Teams.Interfaces
{
    using System;
    using OfficeSuite.Calendar.Meetings.Teams.Data;

    /// <summary>
    /// Defines the operations required for managing Teams Meeting Cache.
    /// </summary>
    public interface ITeamsMeetingCache
    {
        /// <summary>
        /// Check if there are any meeting metadata entries available for provided meeting type
        /// </summary>
        /// <param name="meetingType">Meeting Type</param>
        /// <returns>IsCacheEmpty</returns>
        bool IsCacheEmpty(MeetingType meetingType);

        /// <summary>
        /// Gets the meeting operation response from in-memory caching and on-device caching for recurring, MeetNow and delegate meeting types.
        /// </summary>
        /// <param name="meetingType">Meeting Type</param>
        /// <returns>Cached response</returns>
        MeetingMetadata GetMeeting(MeetingType meetingType);

        /// <summary>
        /// Saves the meeting operation response to in-memory cache and (limiting to the MeetingAddinCacheExpDateInDays for recurring MeetNow and delegate meeting types)
        /// </summary>
        /// <param name="metadata">Meeting Metadata</param>
        /// <returns>SaveMeeting</returns>
        bool SaveMeeting(MeetingMetadata metadata);
    }
}
