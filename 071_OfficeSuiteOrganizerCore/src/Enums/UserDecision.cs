namespace OfficeSuite.Organizer.Core.Enums
{
    /// <summary>
    /// Answer given to a prompt with Yes, No and Cancel choices. Cancel is kept apart from No.
    /// </summary>
    public enum UserDecision
    {
        /// <summary>
        /// User has answered Yes
        /// </summary>
        Yes,

        /// <summary>
        /// User has answered No
        /// </summary>
        No,

        /// <summary>
        /// User has Cancelled.
        /// </summary>
        Cancel
    }
}
