/*
 * Hosts promotion web content and turns browser and script-side signals into bubbling WPF routed
 * events. Once the CoreWebView2 finishes initializing, one PromotionsHost instance is published to
 * page script under the name PromotionsHost. Its close and open-cart callbacks are queued onto the
 * UI dispatcher and re-raised as Dismissed and OpenCart. Navigation outcomes become HtmlLoaded or
 * LoadFailed. All subscriptions are made in the constructor, so they are in place before
 * initialization or any navigation can fire.
 */
using Microsoft.Web.WebView2.Core;
using QuareFen.WebView;
using System;
using System.Windows;

namespace MiraLor.Promotions.UI
{
    internal class PromotionsWebView : WebView
    {
        /// <summary>
        /// Each event is registered as bubbling, so an ancestor element can handle it by attaching
        /// a handler without holding a reference to this control.
        /// </summary>
        public static readonly RoutedEvent HtmlLoadedEvent = EventManager.RegisterRoutedEvent(
            nameof(HtmlLoaded), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PromotionsWebView));

        public static readonly RoutedEvent LoadFailedEvent = EventManager.RegisterRoutedEvent(
            nameof(LoadFailed), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PromotionsWebView));

        public static readonly RoutedEvent DismissedEvent = EventManager.RegisterRoutedEvent(
            nameof(Dismissed), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PromotionsWebView));

        public static readonly RoutedEvent OpenCartEvent = EventManager.RegisterRoutedEvent(
            nameof(OpenCart), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PromotionsWebView));

        /// <summary>
        /// This same instance is subscribed to in the constructor and later exposed to script, so
        /// calls made from the page arrive as events on this view.
        /// </summary>
        PromotionsHost promotionsHost = new();

        public PromotionsWebView()
        {
            NavigationCompleted += PromotionsWebView_NavigationCompleted;
            CoreWebView2InitializationCompletedSuccessfully += PromotionsWebView_CoreWebView2InitializationCompletedSuccessfully;
            promotionsHost.CloseRequested += HostCommunicationChannel_CloseRequested;
            promotionsHost.OpenCartRequested += HostCommunicationChannel_OpenCartRequested;
        }

        public event RoutedEventHandler HtmlLoaded
        {
            add { AddHandler(HtmlLoadedEvent, value); }
            remove { RemoveHandler(HtmlLoadedEvent, value); }
        }

        public event RoutedEventHandler LoadFailed
        {
            add { AddHandler(LoadFailedEvent, value); }
            remove { RemoveHandler(LoadFailedEvent, value); }
        }

        public event RoutedEventHandler Dismissed
        {
            add { AddHandler(DismissedEvent, value); }
            remove { RemoveHandler(DismissedEvent, value); }
        }

        public event RoutedEventHandler OpenCart
        {
            add { AddHandler(OpenCartEvent, value); }
            remove { RemoveHandler(OpenCartEvent, value); }
        }

        private void PromotionsWebView_CoreWebView2InitializationCompletedSuccessfully(object sender, EventArgs e)
        {
            // A failure while publishing the object goes to ErrorHandler when one is set and is
            // otherwise swallowed, leaving the page without the host object.
            try
            {
                // publishes promotionsHost object with methods exposed to JavaScript
                CoreWebView2.AddHostObjectToScript("PromotionsHost", promotionsHost);
            }
            catch (Exception ex)
            {
                ErrorHandler?.HandleError(ex);
            }
        }

        private void PromotionsWebView_NavigationCompleted(object sender,
            CoreWebView2NavigationCompletedEventArgs e)
        {
            // Every unsuccessful navigation raises LoadFailed, whatever its error status, and
            // nothing here retries.
            if (e.IsSuccess)
            {
                RaiseHtmlLoaded();
            }
            else
            {
                RaiseLoadFailed();
            }
        }

        private void RaiseHtmlLoaded()
        {
            var args = new RoutedEventArgs(HtmlLoadedEvent, this);
            RaiseEvent(args);
        }

        private void RaiseLoadFailed()
        {
            var args = new RoutedEventArgs(LoadFailedEvent, this);
            RaiseEvent(args);
        }

        private void HostCommunicationChannel_CloseRequested(object sender, EventArgs e)
        {
            // The host callback may not arrive on the UI thread, so raising the routed event is
            // queued on the Dispatcher. InvokeAsync returns without waiting for the handlers to
            // run.
            Dispatcher.InvokeAsync(() => { OnDismissed(); });
        }

        private void HostCommunicationChannel_OpenCartRequested(object sender,
            PromotionControl.OpenCartEventArgs e)
        {
            Dispatcher.InvokeAsync(() => { OnOpenCart(e); });
        }

        private void OnDismissed()
        {
            var args = new RoutedEventArgs(DismissedEvent, this);
            RaiseEvent(args);
        }

        private void OnOpenCart(PromotionControl.OpenCartEventArgs args)
        {
            // The four cart fields are copied into the routed args, so handlers up the tree
            // receive the discount code, source, trial flag and in-app id along with the OpenCart
            // event.
            var eventArgs = new OpenCartRoutedEventArgs(OpenCartEvent,
                this,
                args.DiscountCode,
                args.Source,
                args.HasTrial,
                args.InAppId);
            RaiseEvent(eventArgs);
        }
    }
}
