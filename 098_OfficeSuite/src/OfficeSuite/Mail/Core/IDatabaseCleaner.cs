namespace OfficeSuite.Mail.Core
{
    /// <summary>
    /// Encapsulates common database cleanup routines.
    /// </summary>
    internal interface IDatabaseCleaner
    {
        /// <summary>
        /// Scans the message parts stored in the database for parts which are not linked to any accounts and removes them.
        /// </summary>
        void CleanupMessageParts();

        /// <summary>
        /// Scans all folders inside the temporary user directory and removes empty folders recursively and the files that are no longer needed.
        /// </summary>
        void CleanupTempFolder();
    }
}
