/*
 * Immutable pair of a web-cart message and the value that triggered it.
 */
namespace PDFEditorApp.Utils
{
    public class WebCartParameters
    {
        public WebCartParameters(string message, string triggeredBy)
        {
            Message = message;
            TriggeredBy = triggeredBy;
        }

        public string Message { get; }

        public string TriggeredBy { get; }
    }
}
