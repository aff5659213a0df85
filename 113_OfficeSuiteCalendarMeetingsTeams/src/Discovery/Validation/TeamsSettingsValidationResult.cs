namespace OfficeSuite.Calendar.Meetings.Teams.Discovery.Validation
{
    /// <summary>
    /// Represents the outcome of Teams settings validation
    /// </summary>
    public enum TeamsSettingsValidationResult
    {
        /// <summary>
        /// Validation result is unknown/not yet known/not determined
        /// </summary>
        Unknown = default,

        /// <summary>
        /// Validation was successful and there is no issue
        /// </summary>
        None,

        /// <summary>
        /// There are no Teams Settings present on current device
        /// </summary>
        NoSettingsData,

        /// <summary>
        /// Current client version or client in use is not upgraded
        /// </summary>
        ActiveT1Client,

        /// <summary>
        /// Primary user contained in Teams settings is invalid
        /// </summary>
        PrimaryUserInvalid,

        /// <summary>
        /// TMA ECS settings are invalid
        /// </summary>
        TmaEcsSettingsInvalid,

        /// <summary>
        /// Primary user ECS Setting's are invalid
        /// </summary>
        PrimaryUserEcsSettingInvalid,

        /// <summary>
        /// Active users are invalid
        /// </summary>
        ActiveUsersInvalid,

        /// <summary>
        /// If the user did sign out with a different account from outlook account.
        /// Then the teams primary user and the active user list won't have the outlook user.
        /// </summary>
        PossibleSignOut,
    }
}
