namespace MiraLor.Utils.Analytics
{
    /// <summary>
    /// Event names for the application theme and the document theme.
    /// </summary>
    internal static class ThemeEvents
    {
        /// <summary>
        /// Tracks when the Application Theme is applied
        /// </summary>
        public const string theme_applied = "theme_applied";

        /// <summary>
        /// Tracks when the Document Theme is applied
        /// </summary>
        public const string theme_document_applied = "theme_document_applied";
    }
}
