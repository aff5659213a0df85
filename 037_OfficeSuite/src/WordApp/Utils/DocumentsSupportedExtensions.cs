namespace WordApp.Utils
{
    /// <summary>
    /// Class used for getting supported extensions.
    /// </summary>
    public static class DocumentsSupportedExtensions
    {
        /// <summary>
        /// Supported Documents Extensions.
        /// </summary>
        public static readonly string[] AllSupportedExtensions = {
            ".docx",
            ".doc",
            ".rtf",
            ".odt",
            ".txt",
            ".docm",
            ".dotx",
            ".dot",
            ".dotm",
            ".ott",
            ".pdf",
            ".pages"
        };
    }
}
