namespace OfficeSuite.Calendar.Meetings.Teams.Data
{
    /// <summary>
    /// Enum for meeting type.
    /// </summary>
    public enum MeetingType
    {
        /// <summary>
        /// Defines an Instant SfB meeting. Same as FreeMeeting.
        /// </summary>
        Adhoc,

        /// <summary>
        /// Defines a scheduled meeting. Same as EnterpriseMeeting
        /// </summary>
        Scheduled,

        /// <summary>
        /// Defines a recurring meeting.
        /// </summary>
        Recurring,

        /// <summary>
        /// Defines a broadcast meeting
        /// </summary>
        Broadcast,

        /// <summary>
        /// Defines a Meet Now meeting.
        /// </summary>
        MeetNow,
    }
}
