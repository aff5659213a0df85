/*
 * Window that shows the what's-new page inside a WebView2 control. SetUrl shows a progress
 * indicator and starts navigation, and the indicator is hidden when navigation completes, with a
 * no-internet panel shown if navigation failed. If WebView2 cannot initialize, the current address
 * is opened externally and the window closes. Escape or the close button closes it.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Web.WebView2.Core;
using QuareFen.Wpf.Utils;
using MiraLor.Utils;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for WhatIsNewWindow.xaml
    /// </summary>
    public partial class WhatIsNewWindow : TileWindow
    {
        public WhatIsNewWindow()
        {
            this.InitializeComponent();

            this.PreviewKeyDown += WhatIsNewWindow_PreviewKeyDown;
            this.WhatIsNewWebView.NavigationCompleted += this.WhatIsNewWebView_NavigationCompleted;
            this.WhatIsNewWebView.CoreWebView2InitializationFailed += this.WhatIsNewWebViewCoreWebView2InitializationFailed;
        }

        /// <summary>
        /// Progress is shown before Source is set, so the indicator stays visible until
        /// NavigationCompleted hides it. The url must be an absolute URI string, or the Uri
        /// constructor throws.
        /// </summary>
        public void SetUrl(string url)
        {
            ShowProgress();
            this.WhatIsNewWebView.Source = new Uri(url);
        }


        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void WhatIsNewWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Marking the key handled stops Escape from reaching child controls such as the
                // web view.
                e.Handled = true;
                Close();
            }
        }

        private void WhatIsNewWebView_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            HideProgress();

            // The progress indicator is hidden on success and on failure alike; only a failure
            // also shows the NoInternet element.
            if (e.IsSuccess == false)
            {
                NoInternet.Visibility = Visibility.Visible;
            }
        }

        private void WhatIsNewWebViewCoreWebView2InitializationFailed(object sender, EventArgs e)
        {
            // Falls back to opening the address already assigned in SetUrl outside the window,
            // then closes the window.
            UriUtils.OpenSafe(WhatIsNewWebView.Source.AbsoluteUri);
            Close();
        }

        private void ShowProgress()
        {
            ProgressIndicator.Visibility = Visibility.Visible;
        }

        private void HideProgress()
        {
            ProgressIndicator.Visibility = Visibility.Collapsed;
        }
    }
}
