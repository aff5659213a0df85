namespace PDFCommon.LockedFeatures
{
    /// <summary>
    /// Names of locked features, used as keys when checking or reporting premium access; changing a
    /// string changes the key.
    /// </summary>
    public static class PdfPremiumFeatures
    {
        public const string SignDocument = "Sign Document";
        public const string ClearDocumentSignature = "Clear Document Signature";
        public const string EditPages = "Edit Pages";
        public const string ExportToWord = "Export To Word";
        public const string ExportToExcel = "Export To Excel";
        public const string ExportToePub = "Export To ePub";
        public const string ExportToPowerpoint = "Export to PowerPoint";
        public const string EditText = "Edit Text";
        public const string EditImage = "Edit Image";
        public const string EditPdf = "Edit PDF";
        public const string EditLink = "Edit Link";
        public const string ChangeDocumentProperties = "Change Document Properties";
        public const string UseBookmarks = "Bookmarks";
        public const string Attachments = "Attachments";
        public const string QuickSign = "Quick Sign";
        public const string Compress = "Compress";
        public const string CombineFiles = "Combine Files";
        public const string DeleteAllAnnotations = "Delete All Annotations";
        public const string Flatten = "Flatten";
        /// <summary>
        /// Unlike the others, this name has no space.
        /// </summary>
        public const string RecognizeText = "RecognizeText";
    }
}
