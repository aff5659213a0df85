/*
 * Hosts a CefSharp WinForms browser inside a WPF UserControl and connects the two: zoom, focus,
 * keyboard forwarding, clipboard and link commands, and script execution. The constructor builds
 * the WindowsFormsHost and the browser (through the abstract CreateBrowserControl) and wires
 * browser events to handlers that relay them as WPF events or turn them into ZoomLevel changes.
 * Setting Context queues a Load call that runs now if the control is loaded, or from OnLoaded
 * later. ZoomLevel is a coerced dependency property; a lock-guarded copy of it is what gets pushed
 * to CEF and to the page script. Destroy tears down the browser, request context and host, and
 * runs when the parent window closes if DestroyOnParentWindowClose is set.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Media;
using CefSharp;
using QuareFen;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Cef;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Mail.Cef.Commands;
using OfficeSuite.Mail.Cef.Interfaces;
using OfficeSuite.Mail.Cef.WinApi;
using OfficeSuite.Organizer.Configuration;
using KeyEventArgs = OfficeSuite.Cef.KeyEventArgs;

namespace OfficeSuite.Mail.Cef
{
    public abstract class HtmlView : System.Windows.Controls.UserControl, ISupportSelectAll, ISupportCopy, ISupportPrint, ISupportCut, ISupportOpenLink
    {
        /// <summary>
        /// Routed commands that RegisterCommands binds on the parent window, so invoking them
        /// anywhere in that window reaches this view's command objects.
        /// </summary>
        public static readonly RoutedCommand Copy = new RoutedCommand("CopyCommand", typeof(HtmlView));
        public static readonly RoutedCommand SelectAll = new RoutedCommand("SelectAllCommand", typeof(HtmlView));
        public static readonly RoutedCommand Print = new RoutedCommand("PrintCommand", typeof(HtmlView));
        public static readonly RoutedCommand OpenLink = new RoutedCommand("OpenLinkCommand", typeof(HtmlView));
        public static readonly RoutedCommand CopyLink = new RoutedCommand("CopyLinkCommand", typeof(HtmlView));
        /// <summary>
        /// Setting Context queues this view's Load call; see OnContextPropertyChanged for when it
        /// runs.
        /// </summary>
        public static readonly DependencyProperty ContextProperty = DependencyProperty.Register("Context", typeof(object), typeof(HtmlView), new PropertyMetadata(null, OnContextPropertyChanged));
        /// <summary>
        /// Zoom in percent, default 100, two-way by default and pushed to its source on every
        /// change; the coerce callback clamps it to MinZoomLevel..MaxZoomLevel before the change
        /// callback sees it.
        /// </summary>
        public static readonly DependencyProperty ZoomLevelProperty = DependencyProperty.Register("ZoomLevel", typeof(double), typeof(HtmlView), new FrameworkPropertyMetadata(100d, OnZoomLevelPropertyChanged, OnCoerseZoomLevelPropertyValue) { DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, BindsTwoWayByDefault = true });

        /// <summary>
        /// Values passed to GetAncestor; IsKeyboardFocusInCef uses only GetParent.
        /// </summary>
        private enum GetAncestorFlags
        {
            GetParent = 1,
            GetRoot = 2,
            GetRootOwner = 3
        }

        /// <summary>
        /// Win32 calls used by IsKeyboardFocusInCef to inspect the native window that holds
        /// keyboard focus.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr GetFocus();

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr SetFocus(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        [DllImport("user32.dll", ExactSpelling = true)]
        private static extern IntPtr GetAncestor(IntPtr hwnd, GetAncestorFlags flags);
        
        /// <summary>
        /// The three touch events re-raise the browser control's touch events with this view as
        /// sender.
        /// </summary>
        public event EventHandler<OfficeSuite.Cef.TouchEventArgs> TouchMoveInterop;
        
        public event EventHandler<OfficeSuite.Cef.TouchEventArgs> TouchUpInterop;
        
        public event EventHandler<OfficeSuite.Cef.TouchEventArgs> TouchDownInterop;

        /// <summary>
        /// Relayed from the browser's UrlChanging while the control is loaded; OnUnloaded detaches
        /// the relay.
        /// </summary>
        public event EventHandler<UrlChangingEventArgs> UrlChanging;
        
        /// <summary>
        /// Raised on the browser control's thread through BeginInvoke when the current
        /// RequestHandler reports blocked remote content.
        /// </summary>
        public event EventHandler<RemoteContentBlockedEventArgs> RemoteContentBlocked;
        
        /// <summary>
        /// Set to true when the browser raises BrowserCreated; nothing in this class sets it back
        /// to false.
        /// </summary>
        public bool IsBrowserLoaded { get; set; }

        public event EventHandler<System.EventArgs> BrowserLoaded;

        public object Context
        {
            get { return GetValue(ContextProperty); }
            set { SetValue(ContextProperty, value); }
        }

        protected IGlobalSettings Settings { get; }

        /// <summary>
        /// A null new value returns early without touching the queue, so the previous context's
        /// Load action stays queued and runs again on the next Loaded event.
        /// </summary>
        private static void OnContextPropertyChanged(DependencyObject controlInstance, DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == null)
            {
                return;
            }

            var viewer = controlInstance as HtmlView;
            var loadNewContextAction = new Action(() =>
            {
                viewer.Load(args.NewValue);
            });
            // Clearing first keeps exactly one queued action, the newest context's, so a control
            // that loads later loads only that one. The action stays in the list, so every later
            // Loaded event calls Load again with the same context.
            viewer.ExecuteOnLoadActions.Clear();
            viewer.ExecuteOnLoadActions.Add(loadNewContextAction);
            // When the control is not loaded yet, OnLoaded runs the queued action instead.
            if (viewer.IsLoaded)
            {
                loadNewContextAction.Invoke();
            }

            // Subclasses are notified even when Load has been deferred until Loaded.
            viewer.OnContextChanged(args.NewValue);
        }

        protected virtual void OnContextChanged(object context)
        {
        }

        protected JavascriptLoggerService LoggerService { get; private set; }

        public int SelectedLinksCount { get; private set; }

        protected EventNotifications EventNotifications { get; } = new EventNotifications();

        /// <summary>
        /// Copy of the last applied ZoomLevel. Handlers such as FrameLoadStart read it under
        /// syncRoot instead of calling GetValue on the dependency property, which only the
        /// dispatcher thread may do.
        /// </summary>
        private double zoomLevelInternal = 100d;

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

        public bool DestroyOnParentWindowClose { get; set; } = true;

        /// <summary>
        /// Gets or sets the MaxZoomLevel value.
        /// </summary>
        public double MaxZoomLevel { get; set; } = 400;

        /// <summary>
        /// Gets or sets the MinZoomLevel value.
        /// </summary>
        public double MinZoomLevel { get; set; } = 50;

        /// <summary>
        /// Lock-guarded switch; when false, zoom changes are still stored in ZoomLevelInternal but
        /// are not applied to CEF or the page.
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

        /// <summary>
        /// Clamps the requested zoom and, when clamping changed it, writes the clamped value
        /// straight onto the binding source's property through reflection, so the bound view model
        /// matches what the control shows. Example with the defaults 50 and 400: a request of 500
        /// becomes 400 and the source property is set to 400; 30 becomes 50. Only a simple property
        /// path is resolved, because GetProperty looks up the whole Path string as a single
        /// property name on the resolved source.
        /// </summary>
        private static object OnCoerseZoomLevelPropertyValue(DependencyObject d, object baseValue)
        {
            var viewer = d as HtmlView;
            var value = (double)baseValue;
            var coercedValue = Math.Max(viewer.MinZoomLevel, Math.Min(value, viewer.MaxZoomLevel));

            // AreClose rather than == so floating-point noise from scaling, such as in the gesture
            // handler, does not trigger a source write.
            if (!DoubleUtil.AreClose(coercedValue, value))
            {
                BindingExpression bindingExpression = viewer.GetBindingExpression(ZoomLevelProperty);
                if (bindingExpression != null && bindingExpression.ResolvedSource != null)
                {
                    if (bindingExpression.ParentBinding != null && bindingExpression.ParentBinding.Path != null
                         && !String.IsNullOrEmpty(bindingExpression.ParentBinding.Path.Path))
                    {
                        var sourcePropInfo = bindingExpression.ResolvedSource.GetType().GetProperty(bindingExpression.ParentBinding.Path.Path);
                        if (sourcePropInfo != null)
                        {
                            sourcePropInfo.SetValue(bindingExpression.ResolvedSource, coercedValue);
                        }
                    }
                }
            }

            return coercedValue;
        }

        /// <summary>
        /// Runs after coercion, so newZoomLevel is already within range. The internal copy is
        /// always updated, but CEF and the page get the value only once the browser is initialized
        /// and ZoomEnabled is true; otherwise the next main-frame FrameLoadStart applies the stored
        /// copy.
        /// </summary>
        private static void OnZoomLevelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = d as HtmlView;
            var newZoomLevel = (double)e.NewValue;
            viewer.ZoomLevelInternal = newZoomLevel;
            if (viewer != null &&
                viewer.WinFormsWebBrowser != null &&
                viewer.WinFormsWebBrowser.IsBrowserInitialized &&
                viewer.ZoomEnabled)
            {
                viewer.SetZoomLevel(viewer.ZoomLevelInternal);
            }
        }

        private readonly Func<CefSharp.IRenderProcessMessageHandler> renderProcessFactory;
        /// <summary>
        /// Guards zoomEnabled and zoomLevelInternal; protected so subclasses can take the same
        /// lock.
        /// </summary>
        protected readonly object syncRoot = new object();

        protected IRequestContextManager RequestContextManager { get; set; }

        protected CefWebBrowser WinFormsWebBrowser { get; set; }
        protected CefSharp.IRequestContext RequestContext { get; private set; }
        private readonly OfficeSuite.Framework.Wpf.IClipboard clipboard;
        protected System.Windows.Forms.Integration.WindowsFormsHost WindowsFormsHost { get; set; }

        private IBrowserContextMenu browserContextMenu;
        private RequestHandler requestHandler;
        
        /// <summary>
        /// Actions to run on each Loaded event; OnContextPropertyChanged keeps it to at most one
        /// entry.
        /// </summary>
        private List<Action> ExecuteOnLoadActions = new List<Action>();
        private GestureRecognizer gestureRecognizer;
        public bool zoomEnabled;
        /// <summary>
        /// Set while an IsBrowserInitializedChanged focus handler is attached, so repeated SetFocus
        /// calls before initialization attach only one handler.
        /// </summary>
        private bool focusActionPending;
        /// <summary>
        /// Set once RegisterCommands has added bindings to a window, so later Loaded events add no
        /// duplicates.
        /// </summary>
        private bool commandsRegistered;

        public PrintCommand PrintCommand { get; private set; }

        public SelectAllCommand SelectAllCommand { get; private set; }

        public CopyCommand CopyCommand { get; private set; }

        public OpenLinkCommand OpenLinkCommand { get; private set; }

        public SaveImageCommand SaveImageCommand { get; protected set; }

        public CopyLinkCommand CopyLinkCommand { get; private set; }

        /// <summary>
        /// Parameterless constructor for XAML use; it resolves the four dependencies from the
        /// service locator and passes them to the main constructor.
        /// </summary>
        public HtmlView()
            : this(
                  CommonServiceLocator.ServiceLocator.Current.GetInstance<Func<CefSharp.IRenderProcessMessageHandler>>(),
                  CommonServiceLocator.ServiceLocator.Current.GetInstance<IGlobalSettings>(),
                  CommonServiceLocator.ServiceLocator.Current.GetInstance<OfficeSuite.Framework.ILogger>(),
                  CommonServiceLocator.ServiceLocator.Current.GetInstance<OfficeSuite.Framework.Wpf.IClipboard>()
                  )
        {
        }

        /// <summary>
        /// The command objects receive this view before the null guard on globalSettings runs.
        /// CreateWindowsFormsHost runs at the end of this constructor and calls the abstract
        /// CreateBrowserControl, so an override runs before the body of any derived constructor and
        /// cannot rely on fields set there.
        /// </summary>
        public HtmlView(Func<CefSharp.IRenderProcessMessageHandler> renderProcessFactory, IGlobalSettings globalSettings, OfficeSuite.Framework.ILogger logger, OfficeSuite.Framework.Wpf.IClipboard clipboard)
        {
            CopyCommand = new CopyCommand(this);
            SelectAllCommand = new SelectAllCommand(this);
            PrintCommand = new PrintCommand(this);
            OpenLinkCommand = new OpenLinkCommand(logger, this);
            SaveImageCommand = new SaveImageCommand(logger, this);
            CopyLinkCommand = new CopyLinkCommand(logger, this, clipboard);

            QuareFen.Guard.ArgumentIsNotNull(globalSettings, nameof(globalSettings));

            LoggerService = new JavascriptLoggerService(logger);
            this.renderProcessFactory = renderProcessFactory;
            Settings = globalSettings;
            Logger = logger;
            this.clipboard = clipboard;

            // Loaded and Unloaded can fire several times in a control's life, such as when it is
            // re-parented, so the handlers re-subscribe browser events in a way that avoids
            // duplicates.
            Loaded += MailView_Loaded;
            Unloaded += MailView_Unloaded;

            this.EventNotifications.Click += EventNotifications_Click;

            CreateWindowsFormsHost();
        }

        protected override void OnInitialized(EventArgs e)
        {
            // HACK This is a temporary workaround ! CEF hides the cursor and must be restored manually
            // But showing the cursor is refcounted, so potentially could be called multiple times on OnLoaded
            // which will cause infinite loop of show/hide cursor and it will become impossible to hide the cursor
            // unless MP is shutdown us taskmanager
            WinApi.Mouse.ShowCursor();
            
            base.OnInitialized(e);
        }

        /// <summary>
        /// Runs on the dispatcher because the context menu is a WPF object and the notification may
        /// arrive on another thread.
        /// </summary>
        private void EventNotifications_Click(object sender, EventArgs e)
        {
            // Hide menu if any
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                this.BrowserContextMenu?.Hide();
            });
        }

        /// <summary>
        /// OnLoaded runs the queued Load before RegisterCommands; RegisterCommands needs
        /// Window.GetWindow, which returns a window only once the control sits in one.
        /// </summary>
        private void MailView_Loaded(object sender, RoutedEventArgs e)
        {
            OnLoaded();
            RegisterCommands();
        }

        /// <summary>
        /// Each -= before += keeps a single subscription when Loaded fires more than once; without
        /// it, a key press would be handled once per earlier load.
        /// </summary>
        protected virtual void OnLoaded()
        {
            var parentWindow = Window.GetWindow(this);
            if (parentWindow != null)
            {
                if (this.DestroyOnParentWindowClose)
                {
                    parentWindow.Closed -= ParentWindow_Closed;
                    parentWindow.Closed += ParentWindow_Closed;
                }
            }

            WinFormsWebBrowser.UrlChanging -= WinFormsWebBrowser_UrlChanging;
            WinFormsWebBrowser.UrlChanging += WinFormsWebBrowser_UrlChanging;
            WinFormsWebBrowser.KeyEvent -= WinFormsWebBrowser_KeyEvent;
            WinFormsWebBrowser.KeyEvent += WinFormsWebBrowser_KeyEvent;

            // Runs the Load action queued by OnContextPropertyChanged, if any.
            foreach (var action in ExecuteOnLoadActions)
            {
                action();
            }
        }

        private void ParentWindow_Closed(object sender, EventArgs e)
        {
            Destroy();
        }

        private void MailView_Unloaded(object sender, RoutedEventArgs e)
        {
            OnUnloaded();
        }

        /// <summary>
        /// Detaches only the key and URL relays; the ParentWindow_Closed subscription stays, so
        /// closing that window still calls Destroy.
        /// </summary>
        protected virtual void OnUnloaded()
        {
            if (WinFormsWebBrowser != null)
            {
                WinFormsWebBrowser.KeyEvent -= WinFormsWebBrowser_KeyEvent;
                WinFormsWebBrowser.UrlChanging -= WinFormsWebBrowser_UrlChanging;
            }
        }

        public void ExecutePrint()
        {
            WinFormsWebBrowser.Print();
        }

        /// <summary>
        /// Setting a menu makes this view its Owner and, if the browser exists, wraps it in a
        /// ContextMenuHandler for CEF. A null value only clears the field; the browser's
        /// MenuHandler is left as it was.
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
                if (browserContextMenu != null)
                {
                    browserContextMenu.Owner = this;
                    if (WinFormsWebBrowser != null)
                    {
                        WinFormsWebBrowser.MenuHandler = new ContextMenuHandler(browserContextMenu);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the RemoteContentBlocked subscription from the old handler to the new one, then
        /// hands the new handler, which may be null, to the browser.
        /// </summary>
        public RequestHandler RequestHandler
        {
            get
            {
                return this.requestHandler;
            }
            set
            {
                if (requestHandler != null)
                {
                    requestHandler.RemoteContentBlocked -= RequestHandler_RemoteContentBlocked;
                }

                this.requestHandler = value;

                if (requestHandler != null)
                {
                    requestHandler.RemoteContentBlocked += RequestHandler_RemoteContentBlocked;
                }

                if (WinFormsWebBrowser != null)
                {
                    WinFormsWebBrowser.RequestHandler = this.requestHandler;
                }
            }
        }

        /// <summary>
        /// The browser's BeginInvoke runs the relay on the browser control's thread; after Destroy
        /// the browser is null and the notification is dropped.
        /// </summary>
        private void RequestHandler_RemoteContentBlocked(object sender, RemoteContentBlockedEventArgs e)
        {
            WinFormsWebBrowser?.BeginInvoke(new System.Action(() =>
            {
                RemoteContentBlocked?.Invoke(this, e);
            }));
        }

        public abstract IHtmlViewerDialogService GetHtmlViewerDialogService();

        /// <summary>
        /// Called once from the constructor with the request context created for this view; the
        /// returned control becomes the WindowsFormsHost child and must not be null.
        /// </summary>
        protected abstract CefWebBrowser CreateBrowserControl(CefSharp.IRequestContext requestContext);

        /// <summary>
        /// Called with the Context value, from OnContextPropertyChanged when already loaded or from
        /// OnLoaded otherwise.
        /// </summary>
        protected abstract void Load(object context);

        /// <summary>
        /// The host becomes this control's Content before the browser exists. BrowserSettings is
        /// created when the control supplies none, and the two clipboard flags let page script
        /// paste into the DOM and use the clipboard.
        /// </summary>
        private void CreateWindowsFormsHost()
        {
            this.WindowsFormsHost = new System.Windows.Forms.Integration.WindowsFormsHost() { FlowDirection = FlowDirection.LeftToRight };
            this.WindowsFormsHost.GotKeyboardFocus += WindowsFormsHost_GotKeyboardFocus;
            this.Content = this.WindowsFormsHost;

            // Create request context
            this.RequestContext = new CefSharp.RequestContext();
            this.WinFormsWebBrowser = this.CreateBrowserControl(this.RequestContext);
            this.WinFormsWebBrowser.LoadingStateChanged += WinFormsWebBrowser_LoadingStateChanged;
            this.WinFormsWebBrowser.BrowserSettings = this.WinFormsWebBrowser.BrowserSettings ?? new CefSharp.BrowserSettings(false);
            this.WinFormsWebBrowser.BrowserSettings.JavascriptDomPaste = CefSharp.CefState.Enabled;
            this.WinFormsWebBrowser.BrowserSettings.JavascriptAccessClipboard = CefSharp.CefState.Enabled;
            this.WinFormsWebBrowser.RenderProcessMessageHandler = this.renderProcessFactory();
            this.WinFormsWebBrowser.LifeSpanHandler = new OfficeSuite.Cef.LifeSpanHandler();
            this.WinFormsWebBrowser.KeyboardHandler = new OfficeSuite.Cef.KeyboardHandler();
            this.WindowsFormsHost.Child = this.WinFormsWebBrowser;
            this.WinFormsWebBrowser.FrameLoadStart += WinFormsWebBrowser_FrameLoadStart;
            this.WinFormsWebBrowser.MouseWheelInterop += WinFormsWebBrowser_MouseWheelInterop;
            this.WinFormsWebBrowser.TouchMoveInterop += WinFormsWebBrowser_TouchMoveInterop;
            this.WinFormsWebBrowser.TouchUpInterop += WinFormsWebBrowser_TouchUpInterop;
            this.WinFormsWebBrowser.TouchDownInterop += WinFormsWebBrowser_TouchDownInterop;
            this.WinFormsWebBrowser.BrowserCreated += WinFormsWebBrowser_BrowserCreated;
            this.WinFormsWebBrowser.LoadError += WinFormsWebBrowser_LoadError;
            // Exposes LoggerService to page script under the name logger.
            this.WinFormsWebBrowser.JavascriptObjectRepository.Register("logger", this.LoggerService);

            // Pinch gestures on the browser control feed ZoomLevel through
            // GestureRecognizer_ManipulationDelta.
            this.gestureRecognizer = new GestureRecognizer(this.WinFormsWebBrowser);
            this.gestureRecognizer.ManipulationDelta += GestureRecognizer_ManipulationDelta;
        }

        /// <summary>
        /// Turns CEF's single loading-state event into separate started and completed hooks for
        /// subclasses.
        /// </summary>
        private void WinFormsWebBrowser_LoadingStateChanged(object sender, CefSharp.LoadingStateChangedEventArgs e)
        {
            if (e.IsLoading)
            {
                LoadingUrlStarted();
            }
            else
            {
                LoadingUrlCompleted();
            }
        }

        protected virtual void LoadingUrlStarted()
        {

        }

        protected virtual void LoadingUrlCompleted()
        {
        }

        private void WindowsFormsHost_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // The task is handed to Forget with the logger rather than awaited, so the focus
            // handler returns at once.
            FocusBrowserAsync().Forget(Logger);
        }

        /// <summary>
        /// If focus has moved elsewhere within the 50 ms, nothing happens; this keeps a focus
        /// change that merely passes through the host from pulling native focus into CEF.
        /// </summary>
        protected async Task FocusBrowserAsync()
        {
            // Wait briefly to confirm the keyboard focus has settled on this WinFormsHost
            await Task.Delay(50);
            if (System.Windows.Input.Keyboard.FocusedElement == WindowsFormsHost)
            {
                SetFocus();
            }
        }

        /// <summary>
        /// The null-conditional accesses let a null argument still produce a log line with empty
        /// fields.
        /// </summary>
        private void WinFormsWebBrowser_LoadError(object sender, CefSharp.LoadErrorEventArgs e)
        {
            Logger.LogError($"HtmlView Load error: {e?.ErrorText}, ErrorCode: {e?.ErrorCode}, URL:{e?.FailedUrl}");
        }

        /// <summary>
        /// Marks the view as ready and tells subscribers that the underlying CEF browser now
        /// exists.
        /// </summary>
        private void WinFormsWebBrowser_BrowserCreated(object sender, System.EventArgs e)
        {
            this.IsBrowserLoaded = true;
            this.BrowserLoaded?.Invoke(this, new EventArgs());
        }

        private void GestureRecognizer_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // Multiplies the percentage by the gesture's scale factor, so a Scale.X of 1.1
            // raises the zoom by 10 percent and a Scale.X below 1 lowers it.
            ZoomLevel *= e.ManipulationDelta.Scale.X;
        }

        private void WinFormsWebBrowser_TouchDownInterop(object sender, OfficeSuite.Cef.TouchEventArgs e)
        {
            this.TouchDownInterop?.Invoke(this, e);
        }

        private void WinFormsWebBrowser_TouchUpInterop(object sender, OfficeSuite.Cef.TouchEventArgs e)
        {
            this.TouchUpInterop?.Invoke(this, e);
        }

        private void WinFormsWebBrowser_TouchMoveInterop(object sender, OfficeSuite.Cef.TouchEventArgs e)
        {
            this.TouchMoveInterop?.Invoke(this, e);
        }

        /// <summary>
        /// Only Ctrl+wheel zooms, by 10 percent per delta step of 120: a delta of 120 adds 10, -240
        /// subtracts 20. Coercion then clamps the result, so at 400 a further step stays at 400.
        /// </summary>
        private void WinFormsWebBrowser_MouseWheelInterop(object sender, OfficeSuite.Cef.MouseWheelEventArgs e)
        {
            if (e.CtrlKeyDown)
            {
                ZoomLevel += e.Delta / 120d * 10d;
            }
        }

        /// <summary>
        /// Applies the stored zoom on each main-frame load start, so a newly navigated document
        /// gets the current level; subframe loads are ignored.
        /// </summary>
        private void WinFormsWebBrowser_FrameLoadStart(object sender, CefSharp.FrameLoadStartEventArgs e)
        {
            if (e.Frame.IsMain)
            {
                if (ZoomEnabled)
                {
                    SetZoomLevel(ZoomLevelInternal);
                }
            }
        }

        /// <summary>
        /// Sets CEF's own zoom through ZoomUtil's conversion from percent and also tells the page
        /// script. If window.application.setZoomLevel is missing or throws, the value is stored in
        /// window.initializationData.zoomLevel for the page to pick up later.
        /// </summary>
        private void SetZoomLevel(double zoomLevel)
        {
            if (WinFormsWebBrowser != null)
            {
                var viewPortBrowserAdjustment = ZoomUtil.CalculateScrollBarCollapsedLength(zoomLevel);

                WinFormsWebBrowser.SetZoomLevel(ZoomUtil.CalculateCefZoomLevel(zoomLevel));

                // Invariant culture keeps a dot as the decimal separator, so 112.5 stays valid
                // JavaScript instead of becoming 112,5 under some cultures.
                var zoomText = zoomLevel.ToString(System.Globalization.CultureInfo.InvariantCulture);
                var script = $"(function(){{ try {{ window.application.setZoomLevel({zoomText}); }} catch(e) {{ if(!window.initializationData) {{ window.initializationData = {{}} }} window.initializationData.zoomLevel = {zoomText} }} }})()";
                // ExecuteScriptAsync drops the script unless a document is present and not
                // loading, so a call made while a page loads reaches only CEF's zoom.
                ExecuteScriptAsync(script);
            }
        }

        private void WinFormsWebBrowser_UrlChanging(object sender, UrlChangingEventArgs e)
        {
            if (UrlChanging != null)
            {
                UrlChanging(this, e);
            }
        }

        /// <summary>
        /// Unregisters the script objects before disposing the browser, then nulls the property so
        /// null checks elsewhere skip the browser. The request context and host are disposed last;
        /// they stay non-null, so they are disposed again if Destroy is called again.
        /// </summary>
        public virtual void Destroy()
        {
            if (WinFormsWebBrowser != null)
            {
                this.WinFormsWebBrowser.JavascriptObjectRepository?.UnRegisterAll();
                this.WinFormsWebBrowser.Dispose();
                this.WinFormsWebBrowser = null;
            }

            this.RequestContext?.Dispose();
            this.WindowsFormsHost?.Dispose();
        }

        public void ExecuteCopy()
        {
            this.WinFormsWebBrowser.Copy();
        }

        public void ExecuteCut()
        {
            this.WinFormsWebBrowser.Cut();
        }

        protected void CopyCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            CopyCutCanExecute(sender, e);
        }

        /// <summary>
        /// Executable only when the command parameter is a non-empty string. Handled is set only in
        /// the true case, so a false answer leaves the routed query open to other bindings.
        /// </summary>
        protected void CopyCutCanExecute(object sender, CanExecuteRoutedEventArgs e)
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

        public void ExecuteSelectAll()
        {
            this.WinFormsWebBrowser.SelectAll();
        }

        public OfficeSuite.Framework.ILogger Logger { get; }

        /// <summary>
        /// Walks the Win32 parent chain from the natively focused window and reports true as soon
        /// as a window's class name begins with WindowsForms. The loop ends when GetAncestor
        /// returns zero at the top of the chain.
        /// </summary>
        public static bool IsKeyboardFocusInCef()
        {
            bool retval = false;
            var focus = GetFocus();

            do
            {
                // A 15-character buffer lets GetClassName copy at most 14 characters plus the
                // terminator; that is enough because the prefix compared is 12 characters long.
                var className = new StringBuilder(15);
                if (GetClassName(focus, className, className.Capacity) > 0 && className.ToString().StartsWith("WindowsForms"))
                {
                    retval = true;
                    break;
                }

                focus = GetAncestor(focus, GetAncestorFlags.GetParent);
            }

            while (focus != IntPtr.Zero);

            return retval;
        }


        /// <summary>
        /// When the browser is initialized, the WPF window is focused first and then CEF's host
        /// receives focus, unless native focus already lies inside a WinForms window. Otherwise one
        /// handler waits for IsBrowserInitializedChanged and does the same.
        /// </summary>
        public void SetFocus()
        {
            if (WinFormsWebBrowser != null)
            {
                if (WinFormsWebBrowser.IsBrowserInitialized)
                {
                    var window = Window.GetWindow(this);
                    window?.Focus();

                    if (!IsKeyboardFocusInCef())
                    {
                        WinFormsWebBrowser?.GetBrowser()?.GetHost()?.SetFocus(true);
                    }
                }
                else if (!focusActionPending)
                {
                    focusActionPending = true;

                    EventHandler isBrowserInitializedChanged = null;
                    // The handler removes itself on its first run, so it focuses once per pending
                    // request; it runs on the dispatcher because WPF windows may only be touched
                    // there.
                    isBrowserInitializedChanged = (s, e) =>
                    {
                        // Take care of 2 scenarios
                        // 1. There is a sync dialog window showing, which contains the HtmlView.
                        // 2. The dialog was closed, so we have to wait for CEF to initialize before focusing
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            if (WinFormsWebBrowser != null)
                            {
                                WinFormsWebBrowser.IsBrowserInitializedChanged -= isBrowserInitializedChanged;
                            }

                            focusActionPending = false;

                            var window = Window.GetWindow(this);
                            window?.Focus();

                            if (!IsKeyboardFocusInCef())
                            {
                                WinFormsWebBrowser?.GetBrowser()?.GetHost()?.SetFocus(true);
                            }
                        });
                    };
                    // Take care of setting the focus after the component has loaded
                    WinFormsWebBrowser.IsBrowserInitializedChanged += isBrowserInitializedChanged;
                }
            }
        }

        /// <summary>
        /// Fire-and-forget script call. It is skipped without notice when the browser is not
        /// initialized, has no document or is still loading; exceptions are logged, not thrown.
        /// </summary>
        public void ExecuteScriptAsync(string script)
        {
            try
            {
                CefWebBrowser winFormsWebBrowser = this.WinFormsWebBrowser;
                if (winFormsWebBrowser?.IsBrowserInitialized == true)
                {
                    CefSharp.IBrowser browser = winFormsWebBrowser.GetBrowser();
                    if (browser.HasDocument && !browser.IsLoading)
                    {
                        winFormsWebBrowser.ExecuteScriptAsync(script);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// Unlike ExecuteScriptAsync, this hands the script to CefSharp to run once the page has
        /// loaded; the true argument asks for a single run. Only a destroyed (null) browser skips
        /// it.
        /// </summary>
        public void ExecuteScriptAsyncWhenLoaded(string script)
        {
            try
            {
                CefWebBrowser winFormsWebBrowser = this.WinFormsWebBrowser;
                if (winFormsWebBrowser == null)
                {
                    return;
                }

                winFormsWebBrowser.ExecuteScriptAsyncWhenPageLoaded(script, true);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// Blocking evaluation with a timeout; any exception, including a timeout or a null
        /// browser, is logged and yields null.
        /// </summary>
        private TResult EvaluateScript<TResult>(string script, TimeSpan timeout)
            where TResult : class
        {
            TResult result = null;
            try
            {
                result = this.WinFormsWebBrowser.EvaluateScript<TResult>(script, timeout);
            }
            catch (Exception ex)
            {
                Logger?.LogError(ex);
            }

            return result;
        }

        /// <summary>
        /// Awaiting version of EvaluateScript with the same rule: failures are logged and return
        /// null, so callers must handle null, as GetSelectedLinksAsync does.
        /// </summary>
        protected async Task<TResult> EvaluateScriptAsync<TResult>(string script, TimeSpan timeout)
            where TResult : class
        {
            TResult result = null;
            try
            {
                result = await this.WinFormsWebBrowser.EvaluateScriptAsync<TResult>(script, timeout);
            }
            catch (Exception ex)
            {
                Logger?.LogError(ex);
            }

            return result;
        }

        /// <summary>
        /// Decides which browser key events this view consumes and re-raises the rest as WPF key
        /// events, so window-level key handling also works while CEF has focus. Nothing happens
        /// when the control is not attached to a presentation source.
        /// </summary>
        private void WinFormsWebBrowser_KeyEvent(object sender, KeyEventArgs e)
        {
            var presentationSource = System.Windows.PresentationSource.FromVisual(this);

            if (presentationSource != null)
            {
                bool handled = false;
                // Shift+Tab moves WPF focus to the previous element and is not passed on as a WPF key
                // event.
                if (e.WindowsKeyCode == (int)System.Windows.Forms.Keys.Tab && ((int)e.Modifiers & (int)CefSharp.CefEventFlags.ShiftDown) == (int)CefSharp.CefEventFlags.ShiftDown)
                {
                    WindowsFormsHost.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    handled = true;
                }
                else if (e.WindowsKeyCode < 20
                    && e.WindowsKeyCode != (int)System.Windows.Forms.Keys.Enter
                    && e.WindowsKeyCode != (int)System.Windows.Forms.Keys.Tab
                    && (int)e.Modifiers != (int)CefSharp.CefEventFlags.ControlDown)
                {
                    handled = true;
                }
                else if (((int)e.Modifiers & (int)CefSharp.CefEventFlags.ControlDown) == (int)CefSharp.CefEventFlags.ControlDown && e.KeyEventType == OfficeSuite.Cef.KeyEventType.KeyDown)
                {
                    if (e.WindowsKeyCode == 107 || e.WindowsKeyCode == 187) // +
                    {
                        // Steps of 10 percent are clamped by coercion, so Ctrl+plus at 395 yields
                        // 400, not 405.
                        ZoomLevel += 10;
                        handled = true;
                    }
                    else if (e.WindowsKeyCode == 109 || e.WindowsKeyCode == 189) // -
                    {
                        ZoomLevel -= 10;
                        handled = true;
                    }
                    else if (e.WindowsKeyCode == 96 || e.WindowsKeyCode == 48) // 0
                    {
                        ZoomLevel = 100;
                        handled = true;
                    }
                }

                if (!handled)
                {
                    try
                    {
                        // Codes with no WPF key map to Key.None and are not forwarded.
                        Key keyCode = this.TransformKey(e.WindowsKeyCode);
                        if (keyCode != Key.None)
                        {
                            // Down or up is chosen from the current WPF keyboard state for that
                            // key, not from e.KeyEventType. The Preview event is raised first, and
                            // the main event only if no Preview handler marked it handled,
                            // mirroring WPF's tunnel-then-bubble order.
                            System.Windows.Input.KeyEventArgs keyArgs = new System.Windows.Input.KeyEventArgs(Keyboard.PrimaryDevice, presentationSource, 0, keyCode)
                            {
                                RoutedEvent = Keyboard.IsKeyDown(keyCode) ? Keyboard.PreviewKeyDownEvent : Keyboard.PreviewKeyUpEvent
                            };

                            this.RaiseEvent(keyArgs);

                            if (!keyArgs.Handled)
                            {
                                System.Windows.Input.KeyEventArgs keyMainEventArgs = new System.Windows.Input.KeyEventArgs(Keyboard.PrimaryDevice, presentationSource, 0, keyCode)
                                {
                                    RoutedEvent = Keyboard.IsKeyDown(keyCode) ? Keyboard.KeyDownEvent : Keyboard.KeyUpEvent
                                };

                                this.RaiseEvent(keyMainEventArgs);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(ex);
                    }
                }
            }
        }

        private System.Windows.Input.Key TransformKey(int windowsKeyCode)
        {
            return System.Windows.Input.KeyInterop.KeyFromVirtualKey(windowsKeyCode);
        }

        /// <summary>
        /// Snapshot of the current zoom state; later zoom changes do not update the returned
        /// object.
        /// </summary>
        public virtual IBrowserContext CreateBrowserContext()
        {
            return new BrowserContext()
            {
                ZoomEnabled = this.ZoomEnabled,
                ZoomLevel = this.ZoomLevel
            };
        }

        /// <summary>
        /// Empty or null URLs are ignored; others are rewritten by
        /// RemoveOSMDomainsFromUrlIfNecessary before being handed to the browser's OnUrlChanging.
        /// </summary>
        public virtual void OpenFocusedAnchorLink(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                WinFormsWebBrowser.OnUrlChanging(this.RemoveOSMDomainsFromUrlIfNecessary(url));
            }
        }

        /// <summary>
        /// Binds the routed commands on the parent window rather than on this control, so they
        /// execute even when focus is elsewhere in the window. Both ApplicationCommands.Copy and
        /// this class's Copy lead to CopyCommand. With no window yet, nothing is bound and the next
        /// Loaded tries again. Once bound, the flag blocks any later registration, even from a
        /// different window.
        /// </summary>
        protected virtual void RegisterCommands()
        {
            var window = Window.GetWindow(this);
            if (window != null && !commandsRegistered)
            {
                window.CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, (s, e) =>
                {
                    CopyCommand.Execute(e.Parameter);
                },
                (s, e) =>
                {
                    e.CanExecute = CopyCommand.CanExecute(e.Parameter);
                }));

                window.CommandBindings.Add(new CommandBinding(Copy, (s, e) =>
                {
                    CopyCommand.Execute(e.Parameter);
                },
                (s, e) =>
                {
                    e.CanExecute = CopyCommand.CanExecute(e.Parameter);
                }));

                window.CommandBindings.Add(new CommandBinding(SelectAll, (s, e) =>
                {
                    SelectAllCommand.Execute(e.Parameter);
                },
                (s, e) =>
                {
                    e.CanExecute = SelectAllCommand.CanExecute(e.Parameter);
                }));

                window.CommandBindings.Add(new CommandBinding(Print, (s, e) =>
                {
                    PrintCommand.Execute(e.Parameter);
                },
                (s, e) =>
                {
                    e.CanExecute = PrintCommand.CanExecute(e.Parameter);
                }));

                window.CommandBindings.Add(new CommandBinding(OpenLink, (s, e) =>
                {
                    OpenLinkCommand.Execute(e.Parameter);
                },
                (s, e) =>
                {
                    e.CanExecute = OpenLinkCommand.CanExecute(e.Parameter);
                }));

                window.CommandBindings.Add(new CommandBinding(CopyLink, (s, e) =>
                {
                    CopyLinkCommand.Execute(e.Parameter);
                },
                (s, e) =>
                {
                    e.CanExecute = CopyLinkCommand.CanExecute(e.Parameter);
                }));

                this.commandsRegistered = true;
            }
        }

        /// <summary>
        /// Asks the page for the selected links and rewrites each HRef in place. A failed or
        /// timed-out evaluation gives null, which becomes an empty sequence, so callers never see
        /// null.
        /// </summary>
        public async Task<IEnumerable<HtmlLinkProperties>> GetSelectedLinksAsync()
        {
            var links = await GetSelectedLinkElements();
            if (links != null)
            {
                foreach (var link in links)
                {
                    link.HRef = this.RemoveOSMDomainsFromUrlIfNecessary(link.HRef);
                }
            }

            return links ?? System.Linq.Enumerable.Empty<HtmlLinkProperties>();
        }

        /// <summary>
        /// Evaluates the page's getSelectedLinks with a 3-second timeout through
        /// EvaluateScriptAsync, so a failure arrives as null rather than as an exception.
        /// </summary>
        private Task<IEnumerable<HtmlLinkProperties>> GetSelectedLinkElements()
        {
            return this.EvaluateScriptAsync<IEnumerable<HtmlLinkProperties>>(
                "window.application.htmlView.getSelectedLinks",
                TimeSpan.FromSeconds(3));
        }

        /// <summary>
        /// Copy and SaveImage are refreshed at once; the two link commands are refreshed only after
        /// the awaited query has updated SelectedLinksCount, so their CanExecute checks see the new
        /// count.
        /// </summary>
        public virtual async Task RaiseCanExecuteLinkCommandsAsync()
        {
            RaiseCanExecuteChanged();
            var links = await GetSelectedLinksAsync();
            this.SelectedLinksCount = links.Count();
            this.OpenLinkCommand.RaiseCanExecuteChanged();
            this.CopyLinkCommand.RaiseCanExecuteChanged();
        }

        private void RaiseCanExecuteChanged()
        {
            this.CopyCommand.RaiseCanExecuteChanged();
            this.SaveImageCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// ShellUrlTransformer runs first on every URL; the host stripping below applies only to
        /// its result.
        /// </summary>
        private string RemoveOSMDomainsFromUrlIfNecessary(string url)
        {
            var urlToReturn = OfficeSuite.Cef.ShellUrlTransformer.Transform(url);
            if (System.Uri.TryCreate(urlToReturn, System.UriKind.RelativeOrAbsolute, out var uri))
            {
                // Only these five configured hosts are stripped; any other host, or a relative URL,
                // passes through unchanged, and a URL that fails Uri.TryCreate is returned exactly as
                // ShellUrlTransformer produced it.
                if (uri.IsAbsoluteUri && (uri.Host == this.Settings.MailEditorDomain
                    || uri.Host == this.Settings.MailViewerHostName
                    || uri.Host == this.Settings.SignatureDomain
                    || uri.Host == this.Settings.SignatureEditorDomain
                    || uri.Host == this.Settings.EventEditorDomain))
                {
                    // Both Replace calls act on every occurrence anywhere in the string, not only
                    // on the host part, and the scheme is left in place. Host plus a slash is
                    // removed first, then every occurrence of MailEditorAppPath.
                    urlToReturn = uri.OriginalString
                        .Replace(uri.Host + "/", "")
                        .Replace(this.Settings.MailEditorAppPath, "");
                }
            }

            return urlToReturn;
        }
    }
}
