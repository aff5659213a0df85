namespace MiraLor.Dialogs.ViewModels.LanguageChange
{
    /// <summary>
    /// Current state of the language change dialog.
    /// </summary>
    public enum LanguageChangeState
    {
        /// <summary>
        /// Default state of the dialog. Showing current language code, and languages already downloaded
        /// </summary>
        Overview,

        /// <summary>
        /// Showing progress of downloading current selection
        /// </summary>
        Downloading,

        /// <summary>
        /// State that an error occured.
        /// </summary>
        Error,

        /// <summary>
        /// State that current selection has been downloaded.
        /// </summary>
        Finished,
    }
}
