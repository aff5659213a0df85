// Stand-in for CefSharp (the Chromium host is not served here): the handler contracts that the
// suite implements, their argument types, and the default request handlers it derives from.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using CefSharp.Enums;

namespace CefSharp
{
    public interface IRequestHandler
    {
    }

    public interface IResourceRequestHandler : IDisposable
    {
    }

    public interface IRequestCallback : IDisposable
    {
        void Continue(bool allow);
    }

    public interface IContextMenuHandler
    {
        void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);

        bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags);

        void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame);

        bool RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback);
    }

    public interface IContextMenuParams
    {
        int XCoord { get; }

        int YCoord { get; }

        string LinkUrl { get; }

        string UnfilteredLinkUrl { get; }

        string SourceUrl { get; }

        bool HasImageContents { get; }

        string SelectionText { get; }

        string MisspelledWord { get; }

        List<string> DictionarySuggestions { get; }

        bool IsEditable { get; }

        ContextMenuMediaType MediaType { get; }

        ContextMenuEditState EditStateFlags { get; }
    }

    public interface IMenuModel
    {
    }

    public interface IRunContextMenuCallback : IDisposable
    {
        bool IsDisposed { get; }

        void Cancel();
    }

    public enum CefMenuCommand
    {
        NotFound = -1,
    }

    [Flags]
    public enum CefEventFlags : uint
    {
        None = 0,
        CapsLockOn = 1 << 0,
        ShiftDown = 1 << 1,
        ControlDown = 1 << 2,
        AltDown = 1 << 3,
        LeftMouseButton = 1 << 4,
        MiddleMouseButton = 1 << 5,
        RightMouseButton = 1 << 6,
        CommandDown = 1 << 7,
    }

    public enum ContextMenuMediaType
    {
        None,
        Image,
        Video,
        Audio,
        File,
        Plugin,
    }

    [Flags]
    public enum ContextMenuEditState
    {
        None = 0,
        CanUndo = 1 << 0,
        CanRedo = 1 << 1,
        CanCut = 1 << 2,
        CanCopy = 1 << 3,
        CanPaste = 1 << 4,
        CanDelete = 1 << 5,
        CanSelectAll = 1 << 6,
        CanTranslate = 1 << 7,
    }

    public interface IFocusHandler
    {
        void OnGotFocus(IWebBrowser chromiumWebBrowser, IBrowser browser);

        bool OnSetFocus(IWebBrowser chromiumWebBrowser, IBrowser browser, CefFocusSource source);

        void OnTakeFocus(IWebBrowser chromiumWebBrowser, IBrowser browser, bool next);
    }

    public enum CefFocusSource
    {
        FocusSourceNavigation,
        FocusSourceSystem,
    }

    public interface IDragHandler
    {
        bool OnDragEnter(IWebBrowser chromiumWebBrowser, IBrowser browser, IDragData dragData, DragOperationsMask mask);

        void OnDraggableRegionsChanged(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IList<DraggableRegion> regions);
    }

    public interface IDragData : IDisposable
    {
        string FileName { get; }

        IList<string> FileNames { get; }
    }

    public struct DraggableRegion
    {
        public int X { get; set; }

        public int Y { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }
    }

    public interface ILifeSpanHandler
    {
    }

    public interface IKeyboardHandler
    {
    }

    public interface IRenderProcessMessageHandler
    {
        void OnContextCreated(IWebBrowser browserControl, IBrowser browser, IFrame frame);

        void OnContextReleased(IWebBrowser browserControl, IBrowser browser, IFrame frame);

        void OnFocusedNodeChanged(IWebBrowser browserControl, IBrowser browser, IFrame frame, IDomNode node);

        void OnUncaughtException(IWebBrowser browserControl, IBrowser browser, IFrame frame, JavascriptException exception);
    }

    public enum CefTerminationStatus
    {
        AbnormalTermination,
        ProcessWasKilled,
        ProcessCrashed,
        OutOfMemory,
    }

    public enum WindowOpenDisposition
    {
        Unknown,
        CurrentTab,
        SingletonTab,
        NewForegroundTab,
        NewBackgroundTab,
        NewPopup,
        NewWindow,
    }

    public enum CefReturnValue
    {
        Cancel = 0,
        Continue,
        ContinueAsync,
    }

    /// <summary>
    /// Makes the handler for the requests of one scheme and domain.
    /// </summary>
    public interface ISchemeHandlerFactory
    {
        IResourceHandler Create(IBrowser browser, IFrame frame, string schemeName, IRequest request);
    }

    public interface IPostData
    {
        IList<IPostDataElement> Elements { get; }
    }

    public interface IPostDataElement
    {
        byte[] Bytes { get; }

        string File { get; }
    }
}

namespace CefSharp.Enums
{
    [Flags]
    public enum DragOperationsMask : uint
    {
        None = 0,
        Copy = 1,
        Link = 2,
        Generic = 4,
        Private = 8,
        Move = 16,
        Delete = 32,
        Every = uint.MaxValue,
    }
}

namespace CefSharp.Handler
{
    /// <summary>
    /// The request handler whose defaults let every navigation through.
    /// </summary>
    public class RequestHandler : IRequestHandler
    {
        protected virtual void OnRenderProcessTerminated(IWebBrowser chromiumWebBrowser, IBrowser browser, CefTerminationStatus status)
        {
        }

        protected virtual bool OnOpenUrlFromTab(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, WindowOpenDisposition targetDisposition, bool userGesture)
        {
            return false;
        }

        protected virtual bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            return false;
        }

        protected virtual IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            return null;
        }
    }

    /// <summary>
    /// The resource request handler whose defaults load every resource.
    /// </summary>
    public class ResourceRequestHandler : IResourceRequestHandler
    {
        protected virtual CefReturnValue OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback)
        {
            return CefReturnValue.Continue;
        }

        public virtual void Dispose()
        {
        }
    }
}
