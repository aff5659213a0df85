/*
 * A control that hosts a WebView2 browser inside its "webView2Presenter" template part. On Loaded
 * it builds the browser asynchronously with the user data folder from IWebViewFolder, turns off
 * menus, dev tools and shortcut keys, clears browsing data and navigates to Source. The control
 * stays Hidden until a navigation completes with its DOM loaded, and otherwise collapses. The
 * browser is destroyed on unload, on a null DataContext, on a browser process failure, on
 * application exit, on failed initialization or through Cleanup. Page messages are passed on as
 * WebViewButtonClicked with their JSON, and new-window requests are opened in the shell only for
 * http, https and mailto links.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;

namespace QuareFen.Wpf.Controls;

public class WebView : Control
{
    /// <summary>
    /// Changes reach the browser only after it has been created and only for non-null values;
    /// before that, InitializeAsync reads Source when it navigates.
    /// </summary>
    public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
        nameof(Source),
        typeof(Uri),
        typeof(WebView),
        new PropertyMetadata(OnSourcePropertyChanged));

    private readonly ILogger logger;
    private readonly IWebViewFolder webViewFolder;
    private WebView2 webView2;
    /// <summary>
    /// Set by DOMContentLoaded and reset after every NavigationCompleted, so each navigation must
    /// load its own DOM before the control becomes visible.
    /// </summary>
    private bool domLoaded;
    private ContentPresenter webView2Presenter;
    /// <summary>
    /// Makes DestroyBrowser run once per load; WebView_Loaded clears it again.
    /// </summary>
    private bool isDestroyed;

    public WebView()
    {
        logger = CommonServiceLocator.ServiceLocator.Current.GetInstance<ILogger>();
        webViewFolder = CommonServiceLocator.ServiceLocator.Current.GetInstance<IWebViewFolder>();
        Loaded += WebView_Loaded;
        Unloaded += WebView_Unloaded;
    }

    public event EventHandler<WebViewEventArgs> WebViewButtonClicked;

    public event EventHandler WebViewShown;

    public event EventHandler WebViewInitialized;

    public event EventHandler WebViewInitializationFailed;

    public event EventHandler<CoreWebView2NavigationStartingEventArgs> WebViewNavigationStarting;

    public event EventHandler WebViewLoadingFailed;

    public Uri Source
    {
        get => (Uri)GetValue(SourceProperty);
        set => SetValue(SourceProperty, value);
    }

    /// <summary>
    /// VerifyAccess throws unless it is called on the control's UI thread.
    /// </summary>
    public virtual void Cleanup()
    {
        VerifyAccess();
        DestroyBrowser();
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        // If the template has no such part, InitializeAsync stops before hosting or navigating.
        webView2Presenter = GetTemplateChild("webView2Presenter") as ContentPresenter;
    }

    /// <summary>
    /// Marking the request handled stops WebView2 from opening its own window; only absolute http,
    /// https or mailto addresses are launched, so a relative link does nothing, and launch errors
    /// are ignored.
    /// </summary>
    protected virtual void OnNewWindowRequested(CoreWebView2NewWindowRequestedEventArgs e)
    {
        e.Handled = true;

        try
        {
            if (Uri.TryCreate(e.Uri, UriKind.Absolute, out Uri uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeMailto))
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = uri.AbsoluteUri,
                    UseShellExecute = true,
                });
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Unhooks application exit and DataContext handling, detaches the browser from the presenter
    /// and disposes it, then collapses the control.
    /// </summary>
    protected void DestroyBrowser()
    {
        if (isDestroyed == false)
        {
            Application.Current.Exit -= OnAppExit;
            DataContextChanged -= WebView_DataContextChanged;
            webView2Presenter.Content = null;
            webView2?.Dispose();
            webView2 = null;
            Visibility = Visibility.Collapsed;
            isDestroyed = true;
        }
    }

    private static void OnSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is WebView control && control.webView2 != null && e.NewValue != null)
        {
            control.webView2.Source = (Uri)e.NewValue;
        }
    }

    private void WebView_Unloaded(object sender, RoutedEventArgs e)
    {
        DestroyBrowser();
    }

    /// <summary>
    /// Each load creates a fresh browser; Hidden keeps the layout space but shows nothing until a
    /// navigation succeeds.
    /// </summary>
    private void WebView_Loaded(object sender, RoutedEventArgs e)
    {
        isDestroyed = false;
        DataContextChanged += WebView_DataContextChanged;
        InitializeAsync().Forget(logger);
        Visibility = Visibility.Hidden;
    }

    private void WebView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue == null)
        {
            DestroyBrowser();
        }
    }

    /// <summary>
    /// The handlers are attached before Source is assigned, so the first navigation's
    /// DOMContentLoaded and NavigationCompleted are not missed; any failure destroys the browser
    /// and raises WebViewInitializationFailed instead of throwing.
    /// </summary>
    private async Task InitializeAsync()
    {
        try
        {
            webView2 = new WebView2();

            if (webView2 == null || webView2Presenter == null)
            {
                return;
            }

            webView2Presenter.Content = webView2;
            Application.Current.Exit += OnAppExit;

            // A null browser folder uses the installed WebView2 runtime, while the user data
            // folder comes from IWebViewFolder.
            CoreWebView2Environment environment = await CoreWebView2Environment.CreateAsync(null, webViewFolder.UserDataFolder, null);
            await webView2.EnsureCoreWebView2Async(environment);

            DisableContextMenu();
            webView2.CoreWebView2.Settings.IsStatusBarEnabled = false;
            webView2.CoreWebView2.Settings.IsZoomControlEnabled = false;
            webView2.CoreWebView2.Settings.AreDevToolsEnabled = false;
            webView2.CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled = false;

            webView2.CoreWebView2.NewWindowRequested += CoreWebView2_NewWindowRequested;
            webView2.CoreWebView2.NavigationStarting += CoreWebView2_NavigationStarting;
            webView2.CoreWebView2.WebMessageReceived += CoreWebView2_WebMessageReceived;
            webView2.CoreWebView2.ProcessFailed += CoreWebView2_ProcessFailed;
            webView2.CoreWebView2.DOMContentLoaded += CoreWebView2_DOMContentLoaded;
            webView2.CoreWebView2.NavigationCompleted += CoreWebView2_NavigationCompleted;

            // Clearing is started without awaiting it; its errors go to the logger.
            webView2.CoreWebView2.Profile.ClearBrowsingDataAsync().Forget(logger);

            webView2.Source = Source;

            WebViewInitialized?.Invoke(this, EventArgs.Empty);
        }
        catch (Exception ex)
        {
            // The failure is logged, sent to telemetry at Information severity, and then the
            // browser is torn down before listeners are told.
            string message = string.Format("WebView2Runtime initialization failed with exception: {0}", ex.Message);
            logger.LogError(message);
            MsTelemetry.SendMessage(message, SeverityLevel.Information, false);
            DestroyBrowser();

            WebViewInitializationFailed?.Invoke(this, EventArgs.Empty);
        }
    }

    private void CoreWebView2_NewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs e)
    {
        OnNewWindowRequested(e);
    }

    private void CoreWebView2_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
    {
        WebViewNavigationStarting?.Invoke(this, e);
    }

    /// <summary>
    /// The message is passed on as the page's JSON text, with no parsing.
    /// </summary>
    private void CoreWebView2_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
    {
        string message = e.WebMessageAsJson;
        WebViewButtonClicked?.Invoke(this, new WebViewEventArgs(message));
    }

    private void DisableContextMenu()
    {
        webView2.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
    }

    /// <summary>
    /// Any browser process failure tears the control down; it is only rebuilt on the next Loaded.
    /// </summary>
    private void CoreWebView2_ProcessFailed(object sender, CoreWebView2ProcessFailedEventArgs e)
    {
        DestroyBrowser();
    }

    private void CoreWebView2_DOMContentLoaded(object sender, CoreWebView2DOMContentLoadedEventArgs e)
    {
        domLoaded = true;
    }

    /// <summary>
    /// Shows the control only when the DOM loaded and navigation succeeded; a failed navigation, or
    /// one with no DOMContentLoaded before it, collapses the control and raises
    /// WebViewLoadingFailed.
    /// </summary>
    private void CoreWebView2_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
    {
        if (domLoaded && e.IsSuccess)
        {
            Visibility = Visibility.Visible;
            webView2.InvalidateArrange();
            WebViewShown?.Invoke(this, EventArgs.Empty);
        }
        else
        {
            Visibility = Visibility.Collapsed;
            WebViewLoadingFailed?.Invoke(this, EventArgs.Empty);
        }

        domLoaded = false;
    }

    private void OnAppExit(object sender, ExitEventArgs e)
    {
        DestroyBrowser();
    }
}

public class WebViewEventArgs
{
    public WebViewEventArgs(string message)
    {
        Message = message;
    }

    public string Message
    {
        get;
    }
}
