namespace PDFCommon.FileMenu
{
    /// <summary>
    /// The ids of the PDF file menu's entries, as PdfFileMenuItemsFactory.Get keys them; a subclass
    /// arranges and replaces entries by these.
    /// </summary>
    public partial class PdfFileMenuItemId
    {
        public const string Info = "Info";
        public const string Open = "Open";
        public const string Save = "Save";
        public const string SaveAs = "SaveAs";
        public const string Print = "Print";
        public const string Share = "Share";
        public const string Close = "Close";
        public const string Account = "Account";
        public const string Settings = "Settings";
        public const string ContactSupport = "ContactSupport";
        public const string About = "About";
    }
}
