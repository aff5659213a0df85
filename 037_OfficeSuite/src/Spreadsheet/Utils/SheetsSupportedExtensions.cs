namespace Spreadsheet.Utils
{
    /// <summary>
    /// Class used for getting supported extensions.
    /// </summary>
    public static class SheetsSupportedExtensions
    {
        /// <summary>
        /// Supported Sheets Extensions.
        /// </summary>
        public static readonly string[] AllSupportedExtensions = {
            ".xlsx",
            ".xls",
            ".csv",
            ".ods",
            ".pdf",
            ".xlsm",
            ".xltx",
            ".xlt",
            ".xltm",
            ".numbers"
        };
    }
}
