/*
 * Hosts a WebView2 page that shows the web cart and turns what happens in it into WPF routed
 * events. Once the core browser initializes, the view subscribes to navigation and process-failure
 * events, exposes a WebCartHost object to page script and injects a script that hides media
 * devices. Calls the page makes on that host object are queued to the dispatcher and raised as
 * CancelledPayment or CartLoaded. Navigations to a completion address are cancelled and reported
 * through RedirectedUri and Redirected, while load results become LoadFailed or CartLoaded. All
 * four routed events bubble, so any ancestor element can handle them.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using QuareFen.Monetization.Purchases;
using QuareFen.WebView;
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MiraLor.Controls.Dialogs.Payment
{
    /// <summary>
    /// Page script reaches this class through WebView2's host-object bridge, which needs a
    /// COM-visible object; AutoDual gives it a dispatch interface over its public methods. Its two
    /// methods only raise plain CLR events and do no work of their own.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class WebCartHost
    {
        public event EventHandler<EventArgs> CloseRequested;
        public event EventHandler<EventArgs> CartLoadedRequested;

        public void Close()
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        public void CartLoaded()
        {
            CartLoadedRequested?.Invoke(this, EventArgs.Empty);
        }
    }

    internal class WebCartWebView : QuareFen.WebView.WebView
    {
        /// <summary>
        /// Registered read-only so only this class can set the value, which happens in the
        /// navigation-starting handler when a completion URI is seen.
        /// </summary>
        private static readonly DependencyPropertyKey RedirectedUriPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(RedirectedUri),
                typeof(string),
                typeof(WebCartWebView),
                new PropertyMetadata(null));

        public static readonly DependencyProperty RedirectedUriProperty = RedirectedUriPropertyKey.DependencyProperty;

        public static readonly RoutedEvent CancelledPaymentEvent = EventManager.RegisterRoutedEvent(
            "CancelledPayment", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WebCartWebView));

        public static readonly RoutedEvent CartLoadedEvent = EventManager.RegisterRoutedEvent(
            "CartLoaded", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WebCartWebView));

        /// <summary>
        /// Passed, together with each navigation URI, to InAppCartCompletion.IsCompletion; it
        /// defaults to an empty string.
        /// </summary>
        public static readonly DependencyProperty RedirectAddressProperty =
            DependencyProperty.Register(nameof(RedirectAddress),
                typeof(string), typeof(WebCartWebView), new PropertyMetadata(string.Empty));

        public static readonly RoutedEvent RedirectedEvent = EventManager.RegisterRoutedEvent(
            "Redirected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WebCartWebView));

        public static readonly RoutedEvent LoadFailedEvent = EventManager.RegisterRoutedEvent(
            "LoadFailed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WebCartWebView));

        public string RedirectedUri
        {
            get { return (string)GetValue(RedirectedUriProperty); }
            private set { SetValue(RedirectedUriPropertyKey, value); }
        }

        public event RoutedEventHandler CancelledPayment
        {
            add { AddHandler(CancelledPaymentEvent, value); }
            remove { RemoveHandler(CancelledPaymentEvent, value); }
        }

        public event RoutedEventHandler CartLoaded
        {
            add { AddHandler(CartLoadedEvent, value); }
            remove { RemoveHandler(CartLoadedEvent, value); }
        }

        public string RedirectAddress
        {
            get { return (string)GetValue(RedirectAddressProperty); }
            set { SetValue(RedirectAddressProperty, value); }
        }

        public event RoutedEventHandler Redirected
        {
            add { AddHandler(RedirectedEvent, value); }
            remove { RemoveHandler(RedirectedEvent, value); }
        }

        public event RoutedEventHandler LoadFailed
        {
            add { AddHandler(LoadFailedEvent, value); }
            remove { RemoveHandler(LoadFailedEvent, value); }
        }

        private readonly WebCartHost webCartHost = new WebCartHost();

        public WebCartWebView()
        {
            CoreWebView2InitializationCompletedSuccessfully += WebCartWebView_CoreWebView2InitializationCompletedSuccessfully;
            webCartHost.CloseRequested += WebCartHost_CloseRequested;
            webCartHost.CartLoadedRequested += WebCartHost_CartLoadedRequested;
        }

        private void WebCartHost_CartLoadedRequested(object sender, EventArgs e)
        {
            // The routed event is queued on the element's dispatcher instead of being raised
            // inside the host-object call, so its handlers run on the element's thread.
            Dispatcher.InvokeAsync(() =>
            {
                OnCartLoaded();
            });
        }

        private void WebCartHost_CloseRequested(object sender, EventArgs e)
        {
            Dispatcher.InvokeAsync(() =>
            {
                OnCancelledPayment();
            });
        }

        protected virtual void OnCartLoaded()
        {
            RoutedEventArgs eventArgs = new RoutedEventArgs(CartLoadedEvent, this);
            RaiseEvent(eventArgs);
        }

        protected virtual void OnCancelledPayment()
        {
            RoutedEventArgs eventArgs = new RoutedEventArgs(CancelledPaymentEvent, this);
            RaiseEvent(eventArgs);
        }

        /// <summary>
        /// Handlers are attached before the host object and script, so navigation and crash events
        /// are tracked even if those later steps fail. A failure while adding the host object is
        /// reported and setup still goes on to the media-device script.
        /// </summary>
        private async void WebCartWebView_CoreWebView2InitializationCompletedSuccessfully(object sender, EventArgs e)
        {
            CoreWebView2.NavigationStarting += CoreWebView2_NavigationStarting;
            CoreWebView2.NavigationCompleted += CoreWebView2_NavigationCompleted;
            CoreWebView2.ProcessFailed += CoreWebView2ProcessFailed;

            try
            {
                CoreWebView2.AddHostObjectToScript("WebCartHost", webCartHost);
            }
            catch (Exception ex)
            {
                ErrorHandler?.HandleError(ex);
            }

            await TryHideMediaDevicesFromBrowser(CoreWebView2);
        }

        /// <summary>
        /// Injects a startup script that overrides the <c>navigator.mediaDevices</c> methods so the cart
        /// page sees no camera or microphone. Failures here must not block cart load.
        /// </summary>
        private async Task TryHideMediaDevicesFromBrowser(CoreWebView2 coreWebView2)
        {
            try
            {
                // The script is registered for documents created afterwards and runs before the
                // page's own scripts, so the cart sees an empty device list and a getUserMedia
                // that always rejects.
                await coreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(@"
navigator.mediaDevices.enumerateDevices = async () => [];
navigator.mediaDevices.getUserMedia = async constraints => {
    throw new Error('No camera or microphone available');
};
");
            }
            catch (Exception ex)
            {
                ErrorHandler?.HandleError($"Failed to inject device-hiding script: {ex}");
            }
        }

        private void CoreWebView2ProcessFailed(object sender, CoreWebView2ProcessFailedEventArgs e)
        {
            // Only reports the crash to ErrorHandler; no routed event is raised here.
            ErrorHandler?.HandleError($"WebView2 process crashed. Reason: {e.Reason}. Exit code: {e.ExitCode}. Failed kind: {e.ProcessFailedKind}.");
        }

        private void CoreWebView2_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // Failed navigations never raise CartLoaded. Example: ConnectionReset is not
            // catastrophic and raises nothing, while HostNameNotResolved falls to the default case
            // and raises LoadFailed.
            if (!e.IsSuccess)
            {
                if (IsCatastrophicFailure(e.WebErrorStatus))
                    RaiseLoadFailed();

                return;
            }

            // Only a 200 response counts as loaded; a page served with 404 or 500 completes
            // successfully yet raises nothing. CartLoaded can also come from page script through
            // WebCartHost, so handlers may see it more than once.
            int successStatusCode = 200;
            if (e.HttpStatusCode == successStatusCode)
                OnCartLoaded();
        }

        private bool IsCatastrophicFailure(CoreWebView2WebErrorStatus webErrorStatus)
        {
            // The listed statuses count as recoverable, including OperationCanceled, so cancelling
            // a completion redirect in NavigationStarting does not raise LoadFailed. Every other
            // status counts as catastrophic.
            switch (webErrorStatus)
            {
                case CoreWebView2WebErrorStatus.OperationCanceled:
                case CoreWebView2WebErrorStatus.ValidAuthenticationCredentialsRequired:
                case CoreWebView2WebErrorStatus.ValidProxyAuthenticationRequired:
                case CoreWebView2WebErrorStatus.ConnectionAborted:
                case CoreWebView2WebErrorStatus.ConnectionReset:
                case CoreWebView2WebErrorStatus.Unknown:
                    return false;

                default:
                    return true;
            }
        }

        private void CoreWebView2_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            // On a completion URI the page never loads it. The URI is stored first, then the
            // navigation is cancelled and Redirected is raised, so handlers can read RedirectedUri
            // when the event arrives.
            if (InAppCartCompletion.IsCompletion(e.Uri, RedirectAddress))
            {
                RedirectedUri = e.Uri;
                e.Cancel = true;

                RoutedEventArgs eventArgs = new RoutedEventArgs(RedirectedEvent, this);
                RaiseEvent(eventArgs);
            }
        }

        private void RaiseLoadFailed()
        {
            RoutedEventArgs eventArgs = new RoutedEventArgs(LoadFailedEvent, this);
            RaiseEvent(eventArgs);
        }
    }
}
