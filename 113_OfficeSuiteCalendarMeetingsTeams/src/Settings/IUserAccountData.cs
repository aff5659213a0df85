namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
    /// <summary>
    /// User account Data interface, this is the similar to app settings but unlike the
    /// app settings this interface only contains user specific settings
    /// </summary>
    internal interface IUserAccountData
    {
        /// <summary>
        /// Gets the id of the User account
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Gets the name of the User account
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the settings present in the User account
        /// </summary>
        IAppSettings Settings { get; }
    }
}
