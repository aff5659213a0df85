namespace OfficeSuite.Calendar.Meetings.Teams.Data
{
    /// <summary>
    /// Enum for admission type for a meeting.
    /// </summary>
    public enum AdmissionType
    {
        /// <summary>
        /// Anonymous admission type
        /// </summary>
        Anonymous = 0,

        /// <summary>
        /// Closed admission type
        /// </summary>
        Closed,

        /// <summary>
        /// Open admission type
        /// </summary>
        Open,

        /// <summary>
        /// OrganizerOnly admission type
        /// </summary>
        OrganizerOnly,
    }
}
