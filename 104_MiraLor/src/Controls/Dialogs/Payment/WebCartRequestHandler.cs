/*
 * Watches navigations in the cart browser. A URL that matches the configured redirect address and
 * mentions success or an active subscription is cancelled and handed to the browser's
 * OnRedirected; every other navigation goes to the base handler.
 */
using CefSharp;
using MiraLor.Controls.Dialogs.Login.WebLogin;
using OfficeSuite.HtmlViewer;
using System;
using System.Linq;

namespace MiraLor.Controls.Dialogs.Payment
{
    public class WebCartRequestHandler : RequestHandler
    {
        string redirectAddress;
        public WebCartRequestHandler(string redirectAddress)
        {
            this.redirectAddress = redirectAddress;
        }

        protected override bool OnBeforeBrowse(
            IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            if (IsResultRedirected(request.Url, redirectAddress) && 
                browserControl is WebRedirectBrowser )
            {
                ((WebRedirectBrowser)browserControl).OnRedirected(request.Url);
                // In CefSharp, returning true cancels the navigation, so the redirect page itself
                // is never loaded.
                return true;
            }

            return base.OnBeforeBrowse(browserControl, browser, frame, request, userGesture, isRedirect);
        }

        private bool IsResultRedirected(string url, string redirectUrl)
        {
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(redirectUrl) ||
                !url.StartsWith(redirectUrl, StringComparison.Ordinal))
            {
                return false;
            }

            // Requires a boundary after the prefix. With redirect "app/done", the URL
            // "app/donemore" is rejected because neither 'e' nor 'm' is a separator. The URL
            // "app/done?r=success" passes because '?' is.
            if (url.Length > redirectUrl.Length && "/?#&=".IndexOf(redirectUrl[redirectUrl.Length - 1]) < 0 &&
                "/?#&;".IndexOf(url[redirectUrl.Length]) < 0)
            {
                return false;
            }

            // A URL that matches but contains neither word returns false, so it is browsed
            // normally.
            return url.Contains("success") || url.Contains("activeSubscription");
        }
    }
}
