// Stand-in for CefSharp (the Chromium host is not served here): the browser, frame, handler and
// event contracts that the suite's mail viewer and editors use, with only the members they call.
// No browser engine runs behind them.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CefSharp
{
    public interface IWebBrowser : IDisposable
    {
        string Address { get; }

        bool IsLoading { get; }

        bool IsBrowserInitialized { get; }

        IJavascriptObjectRepository JavascriptObjectRepository { get; }

        IRequestHandler RequestHandler { get; set; }

        IContextMenuHandler MenuHandler { get; set; }

        IFocusHandler FocusHandler { get; set; }

        IDragHandler DragHandler { get; set; }

        ILifeSpanHandler LifeSpanHandler { get; set; }

        IKeyboardHandler KeyboardHandler { get; set; }

        IRenderProcessMessageHandler RenderProcessMessageHandler { get; set; }

        event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;

        event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;

        event EventHandler<LoadErrorEventArgs> LoadError;

        IBrowser GetBrowser();

        void Load(string url);
    }

    public interface IBrowser : IDisposable
    {
        bool IsPopup { get; }

        bool HasDocument { get; }

        bool IsLoading { get; }

        IBrowserHost GetHost();

        void Reload(bool ignoreCache = false);

        IFrame MainFrame { get; }

        IFrame FocusedFrame { get; }
    }

    public interface IBrowserHost : IDisposable
    {
        void SetFocus(bool focus);

        void Print();

        void ReplaceMisspelling(string word);

        void AddWordToDictionary(string word);

        double GetZoomLevelAsync();

        void SetZoomLevel(double zoomLevel);
    }

    public interface IFrame : IDisposable
    {
        bool IsMain { get; }

        string Url { get; }

        IBrowser Browser { get; }

        void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1);

        Task<JavascriptResponse> EvaluateScriptAsync(string script, string scriptUrl = "about:blank", int startLine = 1, TimeSpan? timeout = null, bool useImmediatelyInvokedFuncExpression = false);

        void Copy();

        void Cut();

        void Paste();

        void SelectAll();

        void Undo();

        void Redo();
    }

    /// <summary>
    /// What a script evaluation answers: its value, or the message of the error it ended in.
    /// </summary>
    public class JavascriptResponse
    {
        public bool Success { get; set; }

        public string Message { get; set; }

        public object Result { get; set; }
    }

    public interface IJavascriptObjectRepository
    {
        void Register(string name, object objectToBind, BindingOptions options = null);

        void UnRegisterAll();

        bool IsBound(string name);
    }

    public class BindingOptions
    {
    }

    /// <summary>
    /// The page element that gained focus.
    /// </summary>
    public interface IDomNode
    {
    }

    public class JavascriptException
    {
        public string Message { get; set; }

        public IList<JavascriptStackFrame> StackTrace { get; set; } = new List<JavascriptStackFrame>();
    }

    public class JavascriptStackFrame
    {
        public string FunctionName { get; set; }

        public int LineNumber { get; set; }

        public int ColumnNumber { get; set; }

        public string SourceName { get; set; }
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public LoadingStateChangedEventArgs(IBrowser browser, bool canGoBack, bool canGoForward, bool isLoading)
        {
            Browser = browser;
            CanGoBack = canGoBack;
            IsLoading = isLoading;
        }

        public IBrowser Browser { get; }

        public bool CanGoBack { get; }

        public bool IsLoading { get; }
    }

    public class FrameLoadStartEventArgs : EventArgs
    {
        public FrameLoadStartEventArgs(IBrowser browser, IFrame frame)
        {
            Browser = browser;
            Frame = frame;
            Url = frame?.Url;
        }

        public IBrowser Browser { get; }

        public IFrame Frame { get; }

        public string Url { get; }
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public LoadErrorEventArgs(IBrowser browser, IFrame frame, CefErrorCode errorCode, string errorText, string failedUrl)
        {
            Browser = browser;
            Frame = frame;
            ErrorCode = errorCode;
            ErrorText = errorText;
            FailedUrl = failedUrl;
        }

        public IBrowser Browser { get; }

        public IFrame Frame { get; }

        public CefErrorCode ErrorCode { get; }

        public string ErrorText { get; }

        public string FailedUrl { get; }
    }

    public enum CefErrorCode
    {
        None = 0,
        Failed = -2,
        Aborted = -3,
    }

    public enum CefState
    {
        Default,
        Enabled,
        Disabled,
    }

    /// <summary>
    /// The per-browser settings that the suite switches on.
    /// </summary>
    public class BrowserSettings : IDisposable
    {
        public BrowserSettings(bool autoDispose = false)
        {
        }

        public CefState JavascriptDomPaste { get; set; }

        public CefState JavascriptAccessClipboard { get; set; }

        public void Dispose()
        {
        }
    }

    public interface IBrowserSettings
    {
    }
}
