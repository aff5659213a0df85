/*
 * Hosts a WebView2 browser inside a templated WPF control to show a web card page from Source,
 * forwards messages posted by the page to ExecuteActionCommand, and reports when the card is
 * shown, clicked or closed to GA4 analytics. On Loaded it may hook a parent ScrollViewer's
 * SizeChanged, starts InitializeAsync without awaiting it, and hides itself. InitializeAsync
 * creates the browser in the template's presenter, creates an environment on the injected user
 * data folder, and wires the browser events. The card becomes visible only when DOMContentLoaded
 * fired before a successful NavigationCompleted. DestroyBrowser is the shared teardown for unload,
 * a null DataContext, process failure, the close button, init failure and app exit.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;
using QuareFen.Wpf.Controls;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using PDFEditorApp.Utils;
using CommonServiceLocator;

namespace PDFEditorApp.Controls
{
    public class WebCartControl : Control
    {
        /// <summary>
        /// Once the browser exists, a new non-null Source navigates it at once; before that,
        /// InitializeAsync reads the current value when it assigns webView2.Source.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            nameof(Source),
            typeof(Uri),
            typeof(WebCartControl),
            new PropertyMetadata(OnSourcePropertyChanged));

        public static readonly DependencyProperty IsRemoveableProperty = DependencyProperty.Register(
            nameof(IsRemoveable),
            typeof(bool),
            typeof(WebCartControl),
            new PropertyMetadata(false));

        /// <summary>
        /// When true, the nearest ScrollViewer ancestor's SizeChanged is handled so the card
        /// collapses when a resize leaves horizontal overflow.
        /// </summary>
        public static readonly DependencyProperty CollapseWhenCutProperty = DependencyProperty.Register(
            nameof(CollapseWhenCut),
            typeof(bool),
            typeof(WebCartControl),
            new PropertyMetadata(false, OnCollapseWhenCutChanged));

        /// <summary>
        /// Each web message becomes a WebCartParameters built from its JSON and Host; when this is
        /// null, messages are only tracked.
        /// </summary>
        public static readonly DependencyProperty ExecuteActionCommandProperty = DependencyProperty.Register(
            nameof(ExecuteActionCommand),
            typeof(ICommand),
            typeof(WebCartControl),
            new PropertyMetadata(null));

        /// <summary>
        /// Combined with Host into the "Host_CartName" label that every analytics event carries.
        /// </summary>
        public static readonly DependencyProperty CartNameProperty = DependencyProperty.Register(
            nameof(CartName),
            typeof(string),
            typeof(WebCartControl),
            new PropertyMetadata(string.Empty));

        private readonly IGA4Analytics ga4Analytics;
        private readonly ILogger logger;

        private Button xButton;
        private WebView2 webView2;
        /// <summary>
        /// Set by DOMContentLoaded and reset by every NavigationCompleted, so a navigation counts
        /// as loaded only if its own DOM event came first.
        /// </summary>
        private bool domLoaded;
        /// <summary>
        /// A new Guid per successful load, so the shown, clicked and closed events of one display
        /// share an id.
        /// </summary>
        private Guid trackingId;
        private ContentPresenter webView2Presenter;
        /// <summary>
        /// The delegate is stored because a lambda can only be unsubscribed through the same
        /// instance that was attached.
        /// </summary>
        private SizeChangedEventHandler scrollViewerSizeChangedHandler;
        private ScrollViewer sizeChangedScrollViewer;
        /// <summary>
        /// Keeps Sv_SizeChanged from revealing a card that has not loaded successfully.
        /// </summary>
        private bool cardLoaded;

        public string CartName
        {
            get => (string)GetValue(CartNameProperty); set => SetValue(CartNameProperty, value);
        }

        public ICommand ExecuteActionCommand
        {
            get => (ICommand)GetValue(ExecuteActionCommandProperty); set => SetValue(ExecuteActionCommandProperty, value);
        }

        public bool CollapseWhenCut
        {
            get => (bool)GetValue(CollapseWhenCutProperty); set => SetValue(CollapseWhenCutProperty, value);
        }

        public bool IsRemoveable
        {
            get => (bool)GetValue(IsRemoveableProperty); set => SetValue(IsRemoveableProperty, value);
        }

        public Uri Source { get => (Uri)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }

        /// <summary>
        /// Its ToString is sent with every web message and used in the analytics label.
        /// </summary>
        public TriggeredBySource Host { get; set; }

        /// <summary>
        /// Both services come from the service locator here, so it must be configured before the
        /// control is constructed.
        /// </summary>
        public WebCartControl()
        {
            ga4Analytics = ServiceLocator.Current.GetInstance<IGA4Analytics>();
            logger = ServiceLocator.Current.GetInstance<ILogger>();
            Loaded += WebCartControl_Loaded;
            Unloaded += WebCartControl_Unloaded;
        }

        private void WebCartControl_Unloaded(object sender, RoutedEventArgs e)
        {
            DestroyBrowser();
        }

        private void WebCartControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribed on each Loaded; DestroyBrowser removes it, so a reload adds it back once.
            DataContextChanged += WebCartControl_DataContextChanged;
            // The null check avoids attaching a second handler when OnCollapseWhenCutChanged or an
            // earlier Loaded already attached one.
            if (CollapseWhenCut && sizeChangedScrollViewer == null)
            {
                sizeChangedScrollViewer = this.FindParent<ScrollViewer>(false);
                if (sizeChangedScrollViewer != null)
                {
                    scrollViewerSizeChangedHandler = (s, args) => Sv_SizeChanged(s, args, this);
                    sizeChangedScrollViewer.SizeChanged += scrollViewerSizeChangedHandler;
                }
            }
            // Loaded returns at once; InitializeAsync handles its own exceptions and tears the
            // browser down on failure.
            InitializeAsync().Forget(logger);
            // Hidden keeps the card's layout space while loading; NavigationCompleted later sets
            // Visible or Collapsed.
            Visibility = Visibility.Hidden;
        }

        private void WebCartControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null DataContext means the card lost its data, so the browser is released.
            if (e.NewValue is null)
            {
                DestroyBrowser();
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template must provide a RemoveCartButton; without it OnApplyTemplate throws.
            xButton = GetTemplateChild("RemoveCartButton") as Button;

            if (xButton != null)
            {
                xButton.Click += XButton_Click;
            }
            else
            {
                throw new ArgumentNullException("RemoveCartButton is missing");
            }

            // If this presenter is missing, InitializeAsync returns without placing a browser.
            webView2Presenter = GetTemplateChild("webView2Presenter") as ContentPresenter;
        }

        private void XButton_Click(object sender, RoutedEventArgs e)
        {
            // Order matters: the close is tracked, the browser is torn down, then the control
            // leaves its parent Panel.
            TrackCartClosed();
            DestroyBrowser();
            RemoveControl();
        }

        private void RemoveControl()
        {
            // With no Panel ancestor the control stays in the tree, already collapsed by
            // DestroyBrowser.
            Panel parent = this.ParentOfType<Panel>();

            parent?.RemoveChild(this);
        }

        private static void OnCollapseWhenCutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is WebCartControl webView2)
            {
                // The ScrollViewer is looked up when the property changes and again on Loaded; if
                // none is found then, nothing is attached.
                var scrollViewer = webView2.FindParent<ScrollViewer>(false);

                if (scrollViewer != null)
                {
                    // True attaches a new handler and remembers the ScrollViewer; false detaches
                    // the stored handler.
                    if ((bool)e.NewValue)
                    {
                        webView2.scrollViewerSizeChangedHandler = (s, args) => Sv_SizeChanged(s, args, webView2);
                        scrollViewer.SizeChanged += webView2.scrollViewerSizeChangedHandler;
                        webView2.sizeChangedScrollViewer = scrollViewer;
                    }
                    else
                    {
                        scrollViewer.SizeChanged -= webView2.scrollViewerSizeChangedHandler;
                        webView2.sizeChangedScrollViewer = null;
                    }
                }
            }
        }

        private static void Sv_SizeChanged(object sender, SizeChangedEventArgs e, WebCartControl webView2)
        {
            // Collapses only when a width change leaves horizontal scrolling; any other size
            // change, height-only included, shows the card once it has loaded.
            if (!webView2.cardLoaded)
            {
                return;
            }

            // Example: a width change leaves the ScrollViewer 600 wide with content needing 700,
            // so ScrollableWidth is 100 and the card collapses; widening to 800 makes it 0 and
            // shows it again.
            webView2.Visibility = e.WidthChanged && sender is ScrollViewer scrollViewer && scrollViewer.ScrollableWidth > 0 ? Visibility.Collapsed : Visibility.Visible;
        }

        private async Task InitializeAsync()
        {
            try
            {
                webView2 = new WebView2();

                if (webView2 is null || webView2Presenter is null)
                {
                    return;
                }

                webView2Presenter.Content = webView2;

                // Hooked only once the browser is placed; DestroyBrowser unhooks it.
                Application.Current.Exit += OnAppExit;

                // A null browser folder selects the installed WebView2 runtime; the user data
                // folder comes from IWebViewFolder.
                CoreWebView2Environment env = await CoreWebView2Environment.CreateAsync(null, ServiceLocator.Current.GetInstance<IWebViewFolder>().UserDataFolder, null);

                // CoreWebView2 exists only after this await, and every step below needs it.
                await webView2.EnsureCoreWebView2Async(env);

                DisableContextMenu();

                // Handlers are attached before Source is set so the first navigation's events are
                // observed.
                webView2.CoreWebView2.WebMessageReceived += CoreWebView2_WebMessageReceived;
                webView2.CoreWebView2.ProcessFailed += CoreWebView2_ProcessFailed;
                webView2.CoreWebView2.DOMContentLoaded += CoreWebView2_DOMContentLoaded;
                webView2.CoreWebView2.NavigationCompleted += CoreWebView2_NavigationCompleted;
                webView2.Source = Source;

                SendWebView2RuntimeVersion();
            }
            catch (Exception ex)
            {
                // Failures are logged, sent to telemetry, and end in DestroyBrowser, which
                // collapses the card.
                string message = string.Format(CultureInfo.InvariantCulture, "WebView2Runtime initialization failed with exception: {0}", ex.Message);

                logger.LogError(message);
                MsTelemetry.SendMessage(message, SeverityLevel.Error);
                DestroyBrowser();
            }
        }

        private void SendWebView2RuntimeVersion()
        {
            string runtimeVersion = CoreWebView2Environment.GetAvailableBrowserVersionString();

            ga4Analytics.TrackWebView2RuntimeVersion(runtimeVersion);
        }

        private void CoreWebView2_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            // WebMessageAsJson gives the message as JSON text, so a plain string message arrives
            // in quotes.
            string parameters = e.WebMessageAsJson;

            // The click is tracked even when no command is bound.
            ExecuteActionCommand?.Execute(new WebCartParameters(parameters, Host.ToString()));

            TrackCartButtonClicked();
        }

        private void DisableContextMenu()
        {
            webView2.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
        }

        private void CoreWebView2_ProcessFailed(object sender, CoreWebView2ProcessFailedEventArgs e)
        {
            DestroyBrowser();
        }

        private void CoreWebView2_DOMContentLoaded(object sender, CoreWebView2DOMContentLoadedEventArgs e)
        {
            domLoaded = true;
        }

        private void CoreWebView2_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // Example: DOM loaded and navigation succeeded gives a visible card, a new trackingId
            // and a shown event; a failed navigation or one without DOMContentLoaded collapses it.
            if (domLoaded && e.IsSuccess)
            {
                Visibility = Visibility.Visible;
                cardLoaded = true;
                trackingId = Guid.NewGuid();
                TrackCartShown();
            }
            else
            {
                Visibility = Visibility.Collapsed;
                cardLoaded = false;
            }

            // Reset so the next navigation has to raise its own DOMContentLoaded.
            domLoaded = false;
        }

        private static void OnSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Before initialization or after teardown nothing happens; a null Uri leaves the
            // current page loaded.
            if (d is WebCartControl webView2 && webView2.webView2 != null && e.NewValue != null)
            {
                webView2.webView2.Source = (Uri)e.NewValue;
            }
        }

        private string GetTriggeredBy()
        {
            // Example: a Host that prints as X and CartName "Promo" give "X_Promo".
            return string.Format("{0}_{1}", Host, CartName);
        }

        private void TrackCartButtonClicked()
        {
            string triggeredBy = GetTriggeredBy();

            ga4Analytics.TrackWebCardButtonClicked(triggeredBy, trackingId);
        }

        private void TrackCartShown()
        {
            string triggeredBy = GetTriggeredBy();

            ga4Analytics.TrackWebCardShown(triggeredBy, trackingId);
        }

        private void TrackCartClosed()
        {
            string triggeredBy = GetTriggeredBy();

            ga4Analytics.TrackWebCardClosed(triggeredBy, trackingId);
        }

        private void OnAppExit(object sender, ExitEventArgs e)
        {
            try
            {
                // The folder and process id are read before DestroyBrowser disposes the browser,
                // after which CoreWebView2 can no longer be reached.
                string userDataFolder = webView2.CoreWebView2.Environment.UserDataFolder;

                var process = System.Diagnostics.Process.GetProcessById(Convert.ToInt32(webView2.CoreWebView2.BrowserProcessId));

                DestroyBrowser();

                // Waits up to two seconds for the browser process to exit so its files are
                // released before the folder is deleted recursively.
                process.WaitForExit(2000);

                Directory.Delete(userDataFolder, true);
            }
            catch (Exception ex)
            {
                // Any failure here is only logged, so application exit continues.
                logger.LogError(ex.Message);
            }
        }

        private void DestroyBrowser()
        {
            // Safe to run more than once: removing handlers that are not attached does nothing,
            // and the ScrollViewer step is skipped once cleared.
            Application.Current.Exit -= OnAppExit;
            DataContextChanged -= WebCartControl_DataContextChanged;
            if (sizeChangedScrollViewer != null)
            {
                sizeChangedScrollViewer.SizeChanged -= scrollViewerSizeChangedHandler;
                sizeChangedScrollViewer = null;
            }
            // Cleared so a later resize cannot show the card again.
            cardLoaded = false;
            webView2Presenter.Content = null;
            webView2?.Dispose();
            webView2 = null;
            Visibility = Visibility.Collapsed;
        }
    }
}
