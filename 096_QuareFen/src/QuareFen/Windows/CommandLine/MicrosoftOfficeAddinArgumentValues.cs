namespace QuareFen.Windows.CommandLine;

/// <summary>
/// Values for the Office add-in action and app switches.
/// </summary>
public static class MicrosoftOfficeAddinArgumentValues
{
    public static class Actions
    {
        /// <summary>
        /// Edit a file in GalleTra Pro
        /// </summary>
        public const string Export = "export";

        /// <summary>
        /// Redirects the user to backup the current file to cloud, if it's a cloud file or
        /// to move it to a cloud location, otherwise.
        /// </summary>
        public const string Save = "save";

        /// <summary>
        /// Redirects the user to sign the current file with a certificate, excepting 'Edit in PDFTron'.
        /// </summary>
        public const string Sign = "sign";

        /// <summary>
        /// The callers wants the user directed to the share options for the current file.
        /// </summary>
        public const string Share = "share";

        /// <summary>
        /// Asks to install the PDF product from the add-in.
        /// </summary>
        public const string InstallGalleTra = "install_galletra";
    }

    /// <summary>
    /// Office host app that sent the request.
    /// </summary>
    public static class Apps
    {
        public const string Word = "word";
        public const string Excel = "excel";
        public const string PowerPoint = "powerpoint";
    }
}
