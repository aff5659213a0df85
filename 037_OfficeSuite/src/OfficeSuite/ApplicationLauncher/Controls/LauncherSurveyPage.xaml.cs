/*
 * Code-behind for the survey page that limits its embedded WebView. Once the WebView finishes
 * initializing, a one-shot two-minute timer starts. It is stopped when the page is first shown or
 * when loading or initialization fails. If it fires first, the WebView is cleared and cleaned up.
 * Redirected navigations are cancelled and tear the view down at once.
 */
using QuareFen.Wpf.Controls;
using Microsoft.Web.WebView2.Core;
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.ApplicationLauncher.Controls
{
    public partial class LauncherSurveyPage : UserControl
    {
        /// <summary>
        /// 120000 ms, which is two minutes.
        /// </summary>
        private const double SurveyTimeoutIntervalMs = 120000;
        private System.Timers.Timer timeoutTimer;

        public LauncherSurveyPage()
        {
            InitializeComponent();
        }

        private void StartTimeoutTimer()
        {
            // AutoReset is false, so Elapsed is raised at most once per timer.
            timeoutTimer = new System.Timers.Timer(SurveyTimeoutIntervalMs) { AutoReset = false };
            timeoutTimer.Elapsed += Timeout_Elapsed;
            timeoutTimer.Start();
        }


        private void WebView_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            // redirection is not allowed
            WebView webView = sender as WebView;
            if (webView != null && e.IsRedirected)
            {
                // Both cancelling the navigation and clearing Source are needed: cancelling alone
                // would leave the current page loaded.
                e.Cancel = true;
                webView.Source = null;
                webView.Cleanup();
            }
        }

        private void Timeout_Elapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the WebView is
            // touched only through the UI dispatcher.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                WebView.Source = null;
                WebView.Cleanup();
                CleanupTimer();
            });
        }

        /// <summary>
        /// Can be called more than once: the null check makes later calls do nothing after the
        /// timer has been disposed.
        /// </summary>
        private void CleanupTimer()
        {
            if (timeoutTimer != null)
            {
                timeoutTimer.Stop();
                timeoutTimer.Elapsed -= Timeout_Elapsed;
                timeoutTimer.Dispose();
                timeoutTimer = null;
            }
        }

        private void WebView_WebViewLoadingFailed(object sender, System.EventArgs e)
        {
            Cleanup(sender);
            CleanupTimer();
        }

        private void WebView_WebViewInitializationFailed(object sender, System.EventArgs e)
        {
            Cleanup(sender);
            CleanupTimer();
        }

        private void Cleanup(object sender)
        {
            WebView webView = sender as WebView;
            if(webView != null)
            {
                webView.Source = null;
                webView.Cleanup();
            }
        }

        private void WebView_WebViewShown(object sender, System.EventArgs e)
        {
            CleanupTimer();

            WebView webView  = sender as WebView;
            if (webView != null)
            {
                // Unsubscribes after the first show, so later shows do not run this handler again.
                webView.WebViewShown -= WebView_WebViewShown;
            }
        }

        private void WebView_WebViewInitialized(object sender, System.EventArgs e)
        {
            StartTimeoutTimer();
        }
    }
}
