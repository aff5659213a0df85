/*
 * A browser-hosted cart view that reports events from the page back to WPF as bubbling routed
 * events. The constructor builds a redirect-aware browser that allows navigation and caches under
 * a shared CEF path. It also subscribes to the close and cart-loaded events of a channel object.
 * On Loaded, that channel is exposed to the page's JavaScript as hostCommunicationChannel. Each
 * channel event is queued onto the UI thread before CancelledPayment or CartLoaded is raised.
 * Setting RedirectAddress to a non-blank URL installs a request handler that watches navigations
 * for that address.
 */
using CefSharp;
using MiraLor.Controls.WebContentControls;
using OfficeSuite.Cef;
using OfficeSuite.HtmlViewer;
using System;
using System.Windows;

namespace MiraLor.Controls.Dialogs.Payment
{
    public class WebCartControl : WebRedirectUrlControl
    {
        public static readonly RoutedEvent CancelledPaymentEvent =
            EventManager.RegisterRoutedEvent("CancelledPayment", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WebCartControl));
        public event RoutedEventHandler CancelledPayment
        {
            add { AddHandler(CancelledPaymentEvent, value); }
            remove { RemoveHandler(CancelledPaymentEvent, value); }
        }

        public static readonly RoutedEvent CartLoadedEvent =
            EventManager.RegisterRoutedEvent("CartLoaded", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WebCartControl));
        public event RoutedEventHandler CartLoaded
        {
            add { AddHandler(CartLoadedEvent, value); }
            remove { RemoveHandler(CartLoadedEvent, value); }
        }

        public string RedirectAddress
        { 
            get => (string)GetValue(RedirectAddressProperty); 
            set => SetValue(RedirectAddressProperty, value); 
        }
        public static readonly DependencyProperty RedirectAddressProperty =
            DependencyProperty.Register("RedirectAddress", typeof(string), typeof(WebCartControl), new PropertyMetadata(string.Empty, OnRedirectAddressChanged));

        /// <summary>
        /// One instance per control. The constructor listens to this same object, and the Loaded
        /// handler registers it with the page, so calls the page makes on it raise the handlers
        /// below.
        /// </summary>
        private HostCommunicationChannel hostCommunicationChannel = new HostCommunicationChannel();

        public WebCartControl()
            : base(new MiraLor.Controls.Dialogs.Login.WebLogin.WebRedirectBrowser(
                allowNavigation: true,
                requestContext: new RequestContext(new RequestContextSettings()
                {
                    CachePath = PathConstants.CefCachePath
                })))
        {
            DefaultStyleKey = "WebCartControl";
            Loaded += WebCartControl_Loaded;
            
            hostCommunicationChannel.CloseRequested += HostCommunicationChannel_CloseCartRequested;
            hostCommunicationChannel.CartLoadedRequested += HostCommunicationChannel_CartLoadedRequested;
        }

        protected virtual void OnCartLoaded()
        {
            var passInAppMessageEventArgs = new RoutedEventArgs(CartLoadedEvent, this);
            RaiseEvent(passInAppMessageEventArgs);
        }

        protected virtual void OnCancelledPayment()
        {
            var passInAppMessageEventArgs = new RoutedEventArgs(CancelledPaymentEvent, this);
            RaiseEvent(passInAppMessageEventArgs);
        }

        /// <summary>
        /// Handles the changes of the redirect address value.
        /// </summary>
        /// <param name="d">DependencyObject instance</param>
        /// <param name="e">The event that through changes in the RedirectAddress</param>
        private static void OnRedirectAddressChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Null, empty or whitespace values install nothing and leave whatever request handler
            // is already set, including the one from the previous non-blank address.
            if (d is WebCartControl webCartControl &&
                e.NewValue is string url && !string.IsNullOrWhiteSpace(url))
            {
                // Every non-blank change replaces the handler, and the new handler keeps its own
                // copy of this URL.
                webCartControl.HtmlBrowser.RequestHandler = new WebCartRequestHandler(url);
            }            
        }
        private void WebCartControl_Loaded(object sender, RoutedEventArgs e)
        {
            // WPF can raise Loaded more than once, for example after the control is removed and
            // re-added. The IsBound check stops the same name from being registered a second time.
            if (!HtmlBrowser.JavascriptObjectRepository.IsBound("hostCommunicationChannel"))
            {
                HtmlBrowser.JavascriptObjectRepository.Register("hostCommunicationChannel",
                        hostCommunicationChannel, null);
            }
        }
        private void HostCommunicationChannel_CloseCartRequested(object? sender, EventArgs e)
        {
            // The channel's events may arrive off the UI thread, and RaiseEvent has to run on the
            // element's dispatcher thread. InvokeAsync queues the call there without blocking the
            // caller.
            Dispatcher.InvokeAsync(() =>
            {
                OnCancelledPayment();
            });
        }

        private void HostCommunicationChannel_CartLoadedRequested(object? sender, EventArgs e)
        {
            // Same marshalling as the close handler, here for the page's cart-loaded signal.
            Dispatcher.InvokeAsync(() =>
            {
                OnCartLoaded();
            });
        }
    }
}
