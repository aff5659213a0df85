using CefSharp;
using CefSharp.WinForms;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace OfficeSuite.Cef
{
    public enum KeyEventType
    {
        RawKeyDown,
        KeyDown,
        KeyUp,
        Char
    }

    /// <summary>
    /// A key that the browser saw, as Windows names it, with the modifiers held (CefEventFlags).
    /// </summary>
    public class KeyEventArgs : EventArgs
    {
        public KeyEventType KeyEventType { get; set; }

        public int WindowsKeyCode { get; set; }

        public int NativeKeyCode { get; set; }

        public CefEventFlags Modifiers { get; set; }

        public bool IsSystemKey { get; set; }
    }

    /// <summary>
    /// The points touching the browser when a touch went down, moved or up.
    /// </summary>
    public class TouchEventArgs : EventArgs
    {
        public Point[] TouchPoints { get; set; } = new Point[0];
    }

    public class MouseWheelEventArgs : EventArgs
    {
        public int Delta { get; set; }

        public bool CtrlKeyDown { get; set; }
    }

    public class FocusEventArgs : EventArgs
    {
        public bool HasFocus { get; set; }
    }

    /// <summary>
    /// The address that a page is about to open; Cancel keeps it from opening.
    /// </summary>
    public class UrlChangingEventArgs : EventArgs
    {
        public UrlChangingEventArgs(string url)
        {
            Url = url;
        }

        public string Url { get; }

        public bool Cancel { get; set; }
    }

    /// <summary>
    /// The suite's browser control: the WinForms browser with the host's window state, its key,
    /// wheel and touch events, and typed script calls.
    /// </summary>
    public class CefWebBrowser : ChromiumWebBrowser
    {
        public CefWebBrowser(string address, IRequestContext requestContext)
            : base(address, requestContext)
        {
            IsBrowserInitializedChanged += (sender, args) =>
            {
                if (IsBrowserInitialized)
                {
                    BrowserCreated?.Invoke(this, EventArgs.Empty);
                    if (pendingUrl != null)
                    {
                        Load(pendingUrl);
                        pendingUrl = null;
                    }
                }
            };
        }

        private string pendingUrl;

        /// <summary>
        /// Whether the window that hosts the browser is the active one; the focus handlers keep the
        /// browser from taking focus while it is not.
        /// </summary>
        public bool IsOwnerWindowActive { get; set; }

        public event EventHandler BrowserCreated;

        public event EventHandler<UrlChangingEventArgs> UrlChanging;

        public event EventHandler<CefSharp.CefTerminationStatus> RenderProcessTerminated;

        public event EventHandler<KeyEventArgs> KeyEvent;

        public event EventHandler<MouseWheelEventArgs> MouseWheelInterop;

        public event EventHandler<TouchEventArgs> TouchDownInterop;

        public event EventHandler<TouchEventArgs> TouchMoveInterop;

        public event EventHandler<TouchEventArgs> TouchUpInterop;

        /// <summary>
        /// Runs the action on the control's thread: at once when called there, else through Invoke.
        /// </summary>
        public void InvokeOnUiThreadIfRequired(Action action)
        {
            CefSharp.WinForms.Internals.ControlExtensions.InvokeOnUiThreadIfRequired(this, action);
        }

        public void OnUrlChanging(string url)
        {
            UrlChanging?.Invoke(this, new UrlChangingEventArgs(url));
        }

        public void OnRenderProcessTerminated(CefSharp.CefTerminationStatus status)
        {
            RenderProcessTerminated?.Invoke(this, status);
        }

        public void OnKeyEvent(KeyEventArgs args) => KeyEvent?.Invoke(this, args);

        public void OnMouseWheel(MouseWheelEventArgs args) => MouseWheelInterop?.Invoke(this, args);

        public void OnTouchDown(TouchEventArgs args) => TouchDownInterop?.Invoke(this, args);

        public void OnTouchMove(TouchEventArgs args) => TouchMoveInterop?.Invoke(this, args);

        public void OnTouchUp(TouchEventArgs args) => TouchUpInterop?.Invoke(this, args);

        /// <summary>
        /// Loads the address now if the browser is up, else once it is.
        /// </summary>
        public void LoadWhenInitialized(string url)
        {
            if (IsBrowserInitialized)
            {
                Load(url);
            }
            else
            {
                pendingUrl = url;
            }
        }

        public void Reload(bool ignoreCache) => WebBrowserExtensions.Reload(this, ignoreCache);

        /// <summary>
        /// Pastes the clipboard; without formatting, its plain text is inserted as text.
        /// </summary>
        public void Paste(bool keepFormatting)
        {
            if (keepFormatting)
            {
                this.Paste();
            }
            else
            {
                var text = System.Windows.Forms.Clipboard.GetText();
                this.ExecuteScriptAsync("document.execCommand('insertText', false, '" + JavascriptStringEncoder.JavaScriptStringEncode(text) + "')");
            }
        }

        /// <summary>
        /// Runs the script and waits for its value, at most the timeout; default when it fails.
        /// </summary>
        public TResult EvaluateScript<TResult>(string script, TimeSpan timeout)
        {
            var task = EvaluateScriptAsync<TResult>(script, timeout);
            try
            {
                return task.Wait(timeout) ? task.Result : default;
            }
            catch (AggregateException)
            {
                // The script failed, or no browser was created to run it.
                return default;
            }
        }

        public async Task<TResult> EvaluateScriptAsync<TResult>(string script, TimeSpan timeout)
        {
            var response = await WebBrowserExtensions.EvaluateScriptAsync(this, script, timeout).ConfigureAwait(false);
            if (response == null || !response.Success || response.Result == null)
            {
                return default;
            }

            if (response.Result is TResult result)
            {
                return result;
            }

            var json = Newtonsoft.Json.JsonConvert.SerializeObject(response.Result);
            return Newtonsoft.Json.JsonConvert.DeserializeObject<TResult>(json);
        }
    }
}
