// Stand-in for CefSharp's WinForms host (the Chromium engine is not served here): the browser
// control keeps its address, settings, handlers and bound objects, but no engine creates a browser
// behind it, so none of its events is raised, GetBrowser answers null and IsBrowserInitialized stays false.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        public ChromiumWebBrowser(string address, IRequestContext requestContext = null)
        {
            Address = address;
            RequestContext = requestContext;
        }

        public string Address { get; private set; }

        public IRequestContext RequestContext { get; }

        public bool IsLoading { get; private set; }

        public bool IsBrowserInitialized { get; private set; }

        public bool ActivateBrowserOnCreation { get; set; }

        public BrowserSettings BrowserSettings { get; set; }

        public IJavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();

        public IRequestHandler RequestHandler { get; set; }

        public IContextMenuHandler MenuHandler { get; set; }

        public IFocusHandler FocusHandler { get; set; }

        public IDragHandler DragHandler { get; set; }

        public ILifeSpanHandler LifeSpanHandler { get; set; }

        public IKeyboardHandler KeyboardHandler { get; set; }

        public IRenderProcessMessageHandler RenderProcessMessageHandler { get; set; }

        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;

        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;

        public event EventHandler<LoadErrorEventArgs> LoadError;

        public event EventHandler IsBrowserInitializedChanged;

        public IBrowser GetBrowser() => null;

        public void Load(string url)
        {
            Address = url;
        }
    }

    /// <summary>
    /// The objects bound into the page under their names.
    /// </summary>
    internal class JavascriptObjectRepository : IJavascriptObjectRepository
    {
        private readonly Dictionary<string, object> objects = new Dictionary<string, object>();

        public void Register(string name, object objectToBind, BindingOptions options = null)
        {
            objects.Add(name, objectToBind);
        }

        public void UnRegisterAll() => objects.Clear();

        public bool IsBound(string name) => objects.ContainsKey(name);
    }
}

namespace CefSharp.WinForms.Internals
{
    /// <summary>
    /// The focus handler whose defaults let the browser take focus.
    /// </summary>
    public class DefaultFocusHandler : IFocusHandler
    {
        public virtual void OnGotFocus(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
        }

        public virtual bool OnSetFocus(IWebBrowser chromiumWebBrowser, IBrowser browser, CefFocusSource source)
        {
            return false;
        }

        public virtual void OnTakeFocus(IWebBrowser chromiumWebBrowser, IBrowser browser, bool next)
        {
        }
    }

    public static class ControlExtensions
    {
        /// <summary>
        /// Runs the action on the control's own thread: at once when called there, else through Invoke.
        /// </summary>
        public static void InvokeOnUiThreadIfRequired(this Control control, Action action)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
