namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
    /// <summary>
    /// The app settings of a single user.
    /// </summary>
    internal interface IUserAppSettings : IAppSettings
    {
    }
}
