namespace PDFEditorApp.Dialogs.Results
{
    /// <summary>
    /// How a scanning progress dialog ended: the pages were scanned, or also placed in a document, or the scan
    /// failed or was cancelled.
    /// </summary>
    public enum ScanningResult
    {
        Scanned,
        Completed,
        Failed,
        Cancelled
    }
}
