namespace OfficeSuite.Organizer.Core.Enums
{
    /// <summary>
    /// Specifies the state of the application.
    /// </summary>
    public enum ApplicationState
    {
        /// <summary>
        /// The application is offline.
        /// </summary>
        Offline,

        /// <summary>
        /// The application is online.
        /// </summary>
        Online
    }
}
