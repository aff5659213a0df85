namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
    /// <summary>
    /// Factory for Appsettings
    /// </summary>
    internal interface IAppSettingsFactory
    {
        /// <summary>
        /// Create App Settings instance for current user
        /// </summary>
        /// <param name="oid">The user oid</param>
        /// <returns>IApp Settings</returns>
        IAppSettings CreateOrGetSettingsInstanceForUser(string oid);
    }
}
