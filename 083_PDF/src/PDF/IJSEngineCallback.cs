/*
 * Host-side callbacks through which script activity reaches the application: dialogs, beeps, URL
 * launching, opening or creating documents, page navigation and widget editing. It also carries
 * start and end notifications, editor and current-page queries, exception reports, and the handing
 * of IJSAction work to the main thread.
 */
namespace PDF
{
    using System.Runtime.InteropServices;

    public interface IJSEngineCallback
    {
        void UpdateConsoleResult(string result);
        int Alert(string message, int icon, int type, string title);
        void Beep(int type);
        void LaunchURL(string url, [MarshalAs(UnmanagedType.U1)] bool newFrame);
        Document OpenDocument(string path);
        Document NewDocument(float nWidth, float nHeight);
        void EditWidget(int pageNumber, ObjectId widgetId);
        void GoToPage(int pageNumber);
        void OnJSProcessingStarted();
        void OnJSProcessingFinished();
        [return: MarshalAs(UnmanagedType.U1)]
        bool IsEditor();
        int GetCurrentPage();
        void RunOnMainThread(IJSAction action);
        void OnException(string exception);
    }
}
