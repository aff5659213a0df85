namespace QuareFen.Configuration.Installer
{
    /// <summary>
    /// Starts at 1, so a default(UpdateChannel) of 0 matches no named member.
    /// </summary>
    public enum UpdateChannel
    {
        /// <summary>
        /// Indicates that the application should use the global and stable version of the app.
        /// </summary>
        Release = 1,

        /// <summary>
        /// Indicates that the application should use the beta version to when updating the app.
        /// </summary>
        Beta,
    }
}
