using System.Threading.Tasks;

namespace PDF.Controls.JavaScript
{
    /// <summary>
    /// Define Delegation Interfaces
    /// </summary>
    public interface IJSEngineConsoleListener
    {
        void OnJSConsoleResultChanged(string result);
    }

    public interface IJSEngineAppListener
    {
        /// <summary>
        /// The returned task is waited on synchronously. Its result and that result's Document must
        /// be non-null.
        /// </summary>
        Task<PagedDocument> OnJSOpenFile(string path);
        Task<PagedDocument> OnJSNewFile(float nWidth, float nHeight);
    }

    public interface IJSEngineFieldListener
    {
        /// <summary>
        /// Called on the dispatcher thread.
        /// </summary>
        void OnJSEditWidget(int pageNumber, ObjectId widgetId);
        /// <summary>
        /// Called on the engine's thread, not dispatched.
        /// </summary>
        void OnJSProcessingStarted();
        void OnJSProcessingFinished();
    }

    public interface IJSEngineDocListener
    {
        void OnJSGoToPage(int pageNumber);
        /// <summary>
        /// Called on the dispatcher thread. A listener that plays the beep answers true, one that shows the alert
        /// answers the engine's result (1 to 4); otherwise the callback does it itself.
        /// </summary>
        bool OnJSBeep(int type);
        int OnJSAlert(string message, int icon, int type, string title);
    }

    public interface IJSEngineInfoProvider
    {
        bool IsEditor();
        int GetCurrentPage();
    }
}
