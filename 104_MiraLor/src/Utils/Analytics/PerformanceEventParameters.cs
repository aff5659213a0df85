namespace MiraLor.Utils.Analytics
{
    /// <summary>
    /// These are the keys (params) used when sending performance events
    /// </summary>
    public static class PerformanceEventParameters
    {
        /// <summary>
        /// Keys for the parameters of the word_document_load_completed event.
        /// </summary>
        public const string FirstPageShownDurationMs = "first_page_shown_duration_ms";
        public const string DocumentSizeBytes = "document_size_bytes";
        public const string PageCount = "page_count";
        public const string ParagraphCount = "paragraph_count";
    }
}
