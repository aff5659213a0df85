/*
 * Shows an HTML string in an embedded browser. Setting Html to a non-empty string loads it under a
 * fixed URL, while null or empty calls StopLoad instead of loading a blank page. Unloading the
 * control calls Dispose. The Windows Forms host that wraps the browser is created on the first
 * load and then reused.
 */
using CefSharp;
using System.Windows;
using WpfFramework = System.Windows.Forms;

namespace MiraLor.Controls.FileMenuWindow.About.Controls
{
    public class LibsUsedViewer : WebContentControl
    {
        public LibsUsedViewer() : base(false)
        {
            this.Unloaded += OnUnloaded;
        }

        /// <summary>
        /// The default is null, so nothing is loaded until a non-empty string is assigned.
        /// </summary>
        public static readonly DependencyProperty HtmlProperty = DependencyProperty.Register(nameof(Html), typeof(string), typeof(LibsUsedViewer), new PropertyMetadata(null, OnHtmlChanged));
        public string? Html
        {
            get { return (string)this.GetValue(HtmlProperty); }
            set { this.SetValue(HtmlProperty, value); }
        }

        private static void OnHtmlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is LibsUsedViewer instance)
            {
                if (e.NewValue is string html && !string.IsNullOrEmpty(html))
                {
                    instance.LoadHtml(html, "http://filemenu/about/libsused/");
                }
                else
                {
                    instance.StopLoad();
                }
            }
        }

        private void LoadHtml(string html, string url)
        {
            if (HtmlViewerHost == null)
            {

                // The host copies this control's FlowDirection only when it is created, so later
                // changes to it are not passed on.
                HtmlViewerHost = new WpfFramework.Integration.WindowsFormsHost()
                {
                    Child = HtmlBrowser,
                    FlowDirection = this.FlowDirection
                };
            }

            HtmlBrowser.LoadHtml(html, url);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Dispose();
        }
    }
}
