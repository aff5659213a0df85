/*
 * A WPF user control that hosts a CefSharp WinForms browser inside a WindowsFormsHost. The
 * constructor builds the host, request context and browser at once; subclasses supply the browser
 * through CreateBrowserControl and the content through Load, which runs when Context changes and
 * again on each Loaded event. Zoom is kept both in the ZoomLevel dependency property and in a
 * lock-guarded copy, and is pushed to the browser when the property changes or a main frame starts
 * loading. Browser input, URL and blocked-content events are re-raised as this control's own
 * events, and Destroy tears the browser down, by default when the parent window closes.
 */
using CefSharp;
using CefSharp.WinForms;
using Microsoft.Practices.ServiceLocation;
using GalreRex.Cef;
using GalreRex.Framework;
using GalreRex.Mail.Cef.Interfaces;
using GalreRex.Organizer.Configuration;
using GalreRex.Organizer.Storage.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using Cursor = System.Drawing.Cursor;
using DependencyProperty = System.Windows.DependencyProperty;
using FlowDirection = System.Windows.FlowDirection;
using FormsControl = System.Windows.Forms.Control;
using FormsIntegration = System.Windows.Forms.Integration;
using KeyboardHandler = GalreRex.Cef.KeyboardHandler;
using LifeSpanHandler = GalreRex.Cef.LifeSpanHandler;
using SException = System.Exception;
using SPoint = System.Windows.Point;
using SSize = System.Windows.Size;

namespace GalreRex.Mail.Cef
{
    public abstract class HtmlView<T> : System.Windows.Controls.UserControl, ISupportSelectAll, ISupportCopy, ISupportPrint, ISupportCut where T : CefWebBrowser
    {
        /// <summary>
        /// Resolves IGlobalSettings through ServiceLocator.Current, so a locator must be set up
        /// before this constructor runs, for example when the control is created from XAML.
        /// </summary>
        public HtmlView() : this(ServiceLocator.Current.GetInstance<IGlobalSettings>())
        {
        }

        private IBrowserContextMenu browserContextMenu;
        private RequestHandler requestHandler;
        private GestureRecognizer gestureRecognizer;

        /// <summary>
        /// Holds at most one action, since OnContextPropertyChanged clears it before adding;
        /// OnLoaded replays it on every Loaded event, so a control that is unloaded and loaded
        /// again runs Load with the latest Context once more.
        /// </summary>
        private System.Collections.Generic.List<System.Action> ExecuteOnLoadActions = new System.Collections.Generic.List<System.Action>();

        /// <summary>
        /// Called from the base constructor through CreateWindowsFormsHost, so an override runs
        /// before the derived class's constructor body and cannot rely on anything that body sets.
        /// </summary>
        protected abstract T CreateBrowserControl(IRequestContext requestContext);
        protected abstract void Load(object context);


        #region Dependency Property: Context

        public static readonly System.Windows.DependencyProperty ContextProperty =
            System.Windows.DependencyProperty.Register(
                nameof(Context), typeof(object), typeof(HtmlView<T>),
                new System.Windows.PropertyMetadata(null, OnContextPropertyChanged));

        public object Context
        {
            get
            {
                return GetValue(ContextProperty);
            }
            set
            {
                SetValue(ContextProperty, value);
            }
        }

        #endregion

        protected IGlobalSettings Settings { get; private set; }

        /// <summary>
        /// Read only in OnLoaded: setting it to false after a load leaves an already attached
        /// Closed handler in place.
        /// </summary>
        public bool DestroyOnParentWindowClose { get; set; } = true;

        /// <summary>
        /// The browser and its host exist as soon as construction ends, before the control is
        /// loaded, so setters such as RequestHandler can push values straight to the browser.
        /// </summary>
        public HtmlView(IGlobalSettings globalSettings)
        {
            Guard.ArgumentIsNotNull(globalSettings, nameof(globalSettings));

            Settings = globalSettings;

            Loaded += MailView_Loaded;
            Unloaded += MailView_Unloaded;
            CreateWindowsFormsHost();
        }

        private void MailView_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            OnLoaded();
        }

        protected virtual void OnLoaded()
        {
            Window window = Window.GetWindow(this);

            if (window != null && DestroyOnParentWindowClose)
            {
                // Removing before adding keeps a single subscription when Loaded fires more than
                // once for the same window.
                window.Closed -= ParentWindow_Closed;
                window.Closed += ParentWindow_Closed;
            }

            // These two handlers are attached on every load and removed in MailView_Unloaded; the
            // other browser events are wired once in CreateWindowsFormsHost.
            WinFormsWebBrowser.UrlChanging += WinFormsWebBrowser_UrlChanging;
            WinFormsWebBrowser.KeyEvent += WinFormsWebBrowser_KeyEvent;

            foreach (Action action in ExecuteOnLoadActions)
            {
                action();
            }
        }

        private void ParentWindow_Closed(object sender, System.EventArgs e)
        {
            Destroy();
        }

        private void MailView_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The browser is null after Destroy, which may already have run when Unloaded arrives.
            if (WinFormsWebBrowser != null)
            {
                WinFormsWebBrowser.KeyEvent -= WinFormsWebBrowser_KeyEvent;
                WinFormsWebBrowser.UrlChanging -= WinFormsWebBrowser_UrlChanging;
            }
        }

        #region Dependency Property: ZoomLevel

        public static readonly System.Windows.DependencyProperty ZoomLevelProperty =
            System.Windows.DependencyProperty.Register(
                nameof(ZoomLevel), typeof(System.Double), typeof(HtmlView<T>),
                new System.Windows.PropertyMetadata(100.0, OnZoomLevelPropertyChanged));

        protected readonly object syncRoot = new object();

        public bool zoomEnabled;

        private double zoomLevelInternal = 100.0;

        /// <summary>
        /// Plain copy of the ZoomLevel dependency property, so FrameLoadStart can read the level
        /// without calling GetValue, which needs the control's dispatcher; the setter stores a
        /// value only when DoubleUtil.AreClose does not treat it as equal to the current one.
        /// </summary>
        private double ZoomLevelInternal
        {
            get
            {
                lock (syncRoot)
                {
                    return zoomLevelInternal;
                }
            }
            set
            {
                lock (syncRoot)
                {
                    if (!DoubleUtil.AreClose(zoomLevelInternal, value))
                    {
                        zoomLevelInternal = value;
                    }
                }
            }
        }

        /// <summary>
        /// When false, zoom changes are still recorded in ZoomLevelInternal but are not sent to the
        /// browser, neither on property change nor on frame load.
        /// </summary>
        public bool ZoomEnabled
        {
            get
            {
                lock (syncRoot)
                {
                    return zoomEnabled;
                }
            }
            set
            {
                lock (syncRoot)
                {
                    if (zoomEnabled != value)
                    {
                        zoomEnabled = value;
                    }
                }
            }
        }

        public double ZoomLevel
        {
            get
            {
                return (double)GetValue(ZoomLevelProperty);
            }
            set
            {
                SetValue(ZoomLevelProperty, value);
            }
        }

        #endregion

        /// <summary>
        /// Each set wraps the menu in a new ContextMenuHandler and makes this view its Owner; a
        /// null value throws when Owner is assigned.
        /// </summary>
        public IBrowserContextMenu BrowserContextMenu
        {
            get
            {
                return browserContextMenu;
            }
            set
            {
                browserContextMenu = value;
                browserContextMenu.Owner = this;

                if (WinFormsWebBrowser != null)
                {
                    WinFormsWebBrowser.MenuHandler = new ContextMenuHandler(browserContextMenu);
                }
            }
        }

        public RequestHandler RequestHandler
        {
            get
            {
                return requestHandler;
            }
            // Moves the RemoteContentBlocked subscription from the old handler to the new one, so
            // only the current handler is forwarded; null is accepted and clears the browser's
            // handler too.
            set
            {
                if (requestHandler != null)
                {
                    requestHandler.RemoteContentBlocked -= RequestHandler_RemoteContentBlocked;
                }

                requestHandler = value;

                if (requestHandler != null)
                {
                    requestHandler.RemoteContentBlocked += RequestHandler_RemoteContentBlocked;
                }

                if (WinFormsWebBrowser != null)
                {
                    WinFormsWebBrowser.RequestHandler = requestHandler;
                }
            }
        }

        /// <summary>
        /// Null after Destroy; Copy, Cut, Print, SelectAll and SetFocus dereference it without a
        /// check and throw once it is cleared.
        /// </summary>
        protected T WinFormsWebBrowser { get; set; }
        protected IRequestContext RequestContext { get; private set; }
        protected FormsIntegration.WindowsFormsHost WindowsFormsHost { get; set; }

        public IRequestContextManager RequestContextManager { get; set; }

        /// <summary>
        /// The event is raised later through BeginInvoke on the browser control's thread, not
        /// inside this call; if the browser is not a WinForms Control the notification is dropped.
        /// </summary>
        private void RequestHandler_RemoteContentBlocked(object sender, RemoteContentBlockedEventArgs e)
        {
            var control = WinFormsWebBrowser as FormsControl;

            if (control == null)
            {
                return;
            }

            control.BeginInvoke(
                (Action)(() =>
                {
                    RemoteContentBlocked?.Invoke(this, e);
                }));
        }

        public event System.EventHandler<GalreRex.Cef.MouseWheelEventArgs> MouseWheelInterop;
        public event System.EventHandler<GalreRex.Cef.UrlChangingEventArgs> UrlChanging;
        public event System.EventHandler<GalreRex.Cef.TouchEventArgs> TouchMoveInterop;
        public event System.EventHandler<GalreRex.Cef.TouchEventArgs> TouchUpInterop;
        public event System.EventHandler<GalreRex.Cef.TouchEventArgs> TouchDownInterop;
        public event System.EventHandler<ManipulationDeltaEventArgs> ManipulationDeltaInterop;
        public event System.EventHandler<RemoteContentBlockedEventArgs> RemoteContentBlocked;

        /// <summary>
        /// Replaces any queued load with one for the new value, runs it at once if the control is
        /// already loaded, then calls OnContextChanged. Example: setting Context to A and then B
        /// before the first Loaded leaves only the B action, so Load runs once, with B, when the
        /// control loads.
        /// </summary>
        private static void OnContextPropertyChanged(
            System.Windows.DependencyObject controlInstance,
            System.Windows.DependencyPropertyChangedEventArgs args)
        {
            HtmlView<T> viewer = controlInstance as HtmlView<T>;

            var loadAction = new Action(() => viewer.Load(args.NewValue));

            viewer.ExecuteOnLoadActions.Clear();
            viewer.ExecuteOnLoadActions.Add(loadAction);

            if (viewer.IsLoaded)
            {
                loadAction();
            }

            viewer.OnContextChanged(args.NewValue);
        }

        protected virtual void OnContextChanged(object context)
        {
        }

        private static void OnZoomLevelPropertyChanged(
            System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            HtmlView<T> htmlView = d as HtmlView<T>;
            var zoomLevel = (double)e.NewValue;

            // The level is stored even when it cannot be applied yet, so
            // WinFormsWebBrowser_FrameLoadStart applies it once the browser starts loading a main
            // frame.
            htmlView.ZoomLevelInternal = zoomLevel;

            if (htmlView != null && htmlView.WinFormsWebBrowser != null && htmlView.WinFormsWebBrowser.IsBrowserInitialized && htmlView.ZoomEnabled)
            {
                // IsBrowserInitialized property is set to true on the UI thread. Access to the property is always on the UI thread.
                // So there is no need to use lock.
                htmlView.SetZoomLevel(zoomLevel);
            }
        }

        private void CreateWindowsFormsHost()
        {
            // The host's flow direction is fixed to left-to-right whatever this control's
            // FlowDirection is.
            this.WindowsFormsHost = new FormsIntegration.WindowsFormsHost
            {
                FlowDirection = System.Windows.FlowDirection.LeftToRight
            };

            Content = WindowsFormsHost;

            // Each view owns its own RequestContext, created before the browser because
            // CreateBrowserControl receives it, and disposed in Destroy.
            RequestContext = new RequestContext();
            WinFormsWebBrowser = CreateBrowserControl(RequestContext);
            WinFormsWebBrowser.LifeSpanHandler = new LifeSpanHandler();
            WinFormsWebBrowser.KeyboardHandler = new KeyboardHandler();
            WindowsFormsHost.Child = WinFormsWebBrowser;
            WinFormsWebBrowser.FrameLoadStart += WinFormsWebBrowser_FrameLoadStart;
            WinFormsWebBrowser.MouseWheelInterop += WinFormsWebBrowser_MouseWheelInterop;
            WinFormsWebBrowser.TouchMoveInterop += WinFormsWebBrowser_TouchMoveInterop;
            WinFormsWebBrowser.TouchUpInterop += WinFormsWebBrowser_TouchUpInterop;
            WinFormsWebBrowser.TouchDownInterop += WinFormsWebBrowser_TouchDownInterop;
            this.gestureRecognizer = new GestureRecognizer(WinFormsWebBrowser);
            this.gestureRecognizer.ManipulationDelta += GestureRecognizer_ManipulationDelta;
        }

        private void GestureRecognizer_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            this.ManipulationDeltaInterop?.Invoke(this, e);
        }

        private void WinFormsWebBrowser_TouchDownInterop(object sender, GalreRex.Cef.TouchEventArgs e)
        {
            this.TouchDownInterop?.Invoke(this, e);
        }

        private void WinFormsWebBrowser_TouchUpInterop(object sender, GalreRex.Cef.TouchEventArgs e)
        {
            this.TouchUpInterop?.Invoke(this, e);
        }

        private void WinFormsWebBrowser_TouchMoveInterop(object sender, GalreRex.Cef.TouchEventArgs e)
        {
            this.TouchMoveInterop?.Invoke(this, e);
        }

        private void WinFormsWebBrowser_MouseWheelInterop(object sender, GalreRex.Cef.MouseWheelEventArgs e)
        {
            this.MouseWheelInterop?.Invoke(this, e);
        }

        private void WinFormsWebBrowser_FrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {
            // Only the main frame triggers this; zoom is reapplied on each main-frame load because
            // the injected scroll bar style belongs to the document being replaced.
            if (e.Frame.IsMain && ZoomEnabled)
            {
                this.SetZoomLevel(ZoomLevelInternal);
            }
        }

        private void SetZoomLevel(double zoomLevel)
        {
            if (WinFormsWebBrowser != null)
            {
                // ZoomUtil turns the WPF level (100.0 by default) into both a CEF zoom level and
                // the scroll bar size used as pixels in the CSS below.
                double scrollBarLength = ZoomUtil.CalculateScrollBarLength(zoomLevel);

                WinFormsWebBrowser.SetZoomLevel(ZoomUtil.CalculateCefZoomLevel(zoomLevel));

                // InvariantCulture keeps a dot as decimal separator in the CSS, e.g. 12.5px rather
                // than 12,5px under a comma locale, and doubled braces are string.Format escapes.
                // The script removes any earlier element with id scroll-style before appending a
                // new one, so repeated calls leave a single such style.
                var script = string.Format(System.Globalization.CultureInfo.InvariantCulture, @"(function(){{
                var scrollBarStylesTagId = 'scroll-style';
                var head = document.head || document.getElementsByTagName('head')[0];
                var existingScrollBarStyleElement = document.getElementById(scrollBarStylesTagId);
                if(existingScrollBarStyleElement){{
                    existingScrollBarStyleElement.parentNode.removeChild(existingScrollBarStyleElement);
                }}
                var style = document.createElement('style');
                style.type = 'text/css';
                style.id = scrollBarStylesTagId;
                style.setAttribute('class', '_osm_remove');
                style.innerHTML = '::-webkit-scrollbar {{  width: {0}px !important; height: {1}px !important; }}';
                head.appendChild(style);
            }})()", scrollBarLength, scrollBarLength);

                // Fire-and-forget: the script runs in the page without waiting for or checking a
                // result.
                this.WinFormsWebBrowser.ExecuteScriptAsync(script);
            }
        }

        private void WinFormsWebBrowser_UrlChanging(object sender, GalreRex.Cef.UrlChangingEventArgs e)
        {
            UrlChanging?.Invoke(this, e);
        }

        /// <summary>
        /// Detaches the browser from the host before disposing both, then clears the reference so a
        /// second call skips this block; RequestContext is disposed on every call, whether or not
        /// the browser was still present.
        /// </summary>
        public virtual void Destroy()
        {
            if (WinFormsWebBrowser != null)
            {
                WindowsFormsHost.Child = null;
                WindowsFormsHost.Dispose();
                WinFormsWebBrowser.Dispose();
                WinFormsWebBrowser = null;
            }


            RequestContext?.Dispose();
        }


        public void Copy()
        {
            WinFormsWebBrowser.Copy();
        }

        public void Cut()
        {
            WinFormsWebBrowser.Cut();
        }

        protected void CopyCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            CopyCutCanExecute(sender, e);
        }

        /// <summary>
        /// Enables the command only when its parameter is a non-empty string, e.g. "abc" enables it
        /// while null, "" or a non-string object disables it; Handled is set only when enabled, so
        /// a disabled result lets routing continue to other handlers.
        /// </summary>
        protected void CopyCutCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Parameter as string))
            {
                e.CanExecute = true;
                e.Handled = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        public void Print()
        {
            WinFormsWebBrowser.Print();
        }

        public void SelectAll()
        {
            WinFormsWebBrowser.SelectAll();
        }

        public ILogger Logger { get; set; }


        public void SetFocus()
        {
            WinFormsWebBrowser.Focus();
        }

        /// <summary>
        /// Returns null both when the script yields null and when evaluation throws; the exception
        /// is logged only if Logger is set and is never rethrown.
        /// </summary>
        private TResult EvaluateScript<TResult>(string script, TimeSpan timeout) where TResult : class
        {
            TResult result = null;

            try
            {
                result = WinFormsWebBrowser.EvaluateScript<TResult>(script, timeout);
            }
            catch (SException e)
            {
                Logger?.LogException(e);
            }

            return result;
        }

        /// <summary>
        /// Same contract as EvaluateScript: a failure of the awaited evaluation is caught and
        /// logged, so the returned task does not fault from evaluation errors.
        /// </summary>
        private async Task<TResult> EvaluateScriptAsync<TResult>(string script, TimeSpan timeout) where TResult : class
        {
            TResult result = null;

            try
            {
                result = await WinFormsWebBrowser.EvaluateScriptAsync<TResult>(script, timeout);
            }
            catch (SException e)
            {
                Logger?.LogException(e);
            }

            return result;
        }

        /// <summary>
        /// Re-raises browser key events as WPF key events on this control so handlers in the WPF
        /// tree can see them; nothing happens while the control has no presentation source.
        /// </summary>
        private void WinFormsWebBrowser_KeyEvent(object sender, GalreRex.Cef.KeyEventArgs e)
        {
            var target = PresentationSource.FromVisual(this);
            if (target != null)
            {
                // Codes below 0x14 are dropped except 0x0D: 0x0D passes, 0x10 is dropped, 0x41
                // goes on to conversion.
                if (e.WindowsKeyCode < 0x14 && e.WindowsKeyCode != 0x0D)
                {
                    return;
                }

                try
                {
                    Key key = TransformKey(e.WindowsKeyCode);
                    if (key != Key.None)
                    {
                        var args = new System.Windows.Input.KeyEventArgs(Keyboard.PrimaryDevice, target, 0, key)
                        {
                            RoutedEvent = Keyboard.IsKeyDown(key) ? Keyboard.KeyDownEvent : Keyboard.KeyUpEvent
                        };

                        this.RaiseEvent(args);
                    }
                }
                catch (SException exception)
                {
                    // Logger is null-checked here, as in EvaluateScript.
                    Logger?.LogException(exception);
                }
            }
        }

        /// <summary>
        /// Converts a Win32 virtual key code into a <see cref="T:System.Windows.Input.Key" />.
        /// </summary>
        /// <param name="windowsKeyCode">The virtual key code to be converted.</param>
        /// <returns>Returns the matching <see cref="T:System.Windows.Input.Key" />.</returns>
        private Key TransformKey(int windowsKeyCode)
        {
            return KeyInterop.KeyFromVirtualKey(windowsKeyCode);
        }

        /// <summary>
        /// Snapshot of the current zoom settings; reading ZoomLevel goes through GetValue, so this
        /// must be called on the control's dispatcher thread.
        /// </summary>
        public virtual IBrowserContext CreateBrowserContext()
        {
            return new BrowserContext { ZoomEnabled = ZoomEnabled, ZoomLevel = ZoomLevel };
        }
    }
}
