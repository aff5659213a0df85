namespace MiraLor.Utils.Analytics
{
    /// <summary>
    /// Analytics events for performance monitoring
    /// </summary>
    public static class PerformanceEvents
    {
        /// <summary>
        /// LibraryInitializationStarted event name
        /// </summary>
        public const string LibraryInitializationStarted = "library_initialization_started";

        /// <summary>
        /// LibraryInitializationCompleted event name
        /// </summary>
        public const string LibraryInitializationCompleted = "library_initialization_completed";

        /// <summary>
        /// WordDocumentLoadCompleted event name
        /// </summary>
        public const string WordDocumentLoadCompleted = "word_document_load_completed";
    }
}
