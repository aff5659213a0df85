/*
 * Extends the web view event arguments with a TriggeredBy string, set once in the constructor and
 * read-only afterwards.
 */
using QuareFen.Wpf.Controls;

namespace PDFEditorApp.Controls.PdfViewer
{
    public class PDFExtraWebViewEventArgs : WebViewEventArgs
    {
        public PDFExtraWebViewEventArgs(string message, string triggeredBy)
            : base(message)
        {
            TriggeredBy = triggeredBy;
        }

        public string TriggeredBy { get; }
    }
}
