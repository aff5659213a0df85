/*
 * WebView that reports its life cycle to GA4 analytics and can remove itself. Its template must
 * contain a Button named "CloseWebViewButton"; a click on it reports the close, destroys the
 * browser and removes the control from its nearest Panel ancestor. A Guid created each time the
 * view is shown links the later click and close reports to that showing. Each report is labeled
 * "Host_CartName". Button clicks from the page are also forwarded to ExecuteActionCommand.
 */
using CommonServiceLocator;
using Microsoft.Web.WebView2.Core;
using QuareFen.Wpf.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PDFEditorApp.Controls.PdfViewer;
using PDFEditorApp.Utils;

namespace PDFEditorApp.Controls
{
    public class PDFExtraWebView : WebView
    {
        public MiraLor.Utils.Analytics.TriggeredBySource Host { get; set; }
        private readonly MiraLor.Utils.Analytics.IGA4Analytics ga4Analytics;
        /// <summary>
        /// Holds its default value until WebViewShown fires; each showing replaces it.
        /// </summary>
        private Guid trackingId;
        private Button xButton;

        public PDFExtraWebView()
        {
            ga4Analytics = ServiceLocator.Current.GetInstance<MiraLor.Utils.Analytics.IGA4Analytics>();
            WebViewInitialized += PdfWebViewControl_WebViewInitialized;
            WebViewShown += PdfWebViewControl_WebViewShown;
            WebViewButtonClicked += PdfWebViewControl_WebViewButtonClicked;
        }

        public static readonly DependencyProperty IsRemoveableProperty = DependencyProperty.Register(
        nameof(IsRemoveable),
        typeof(bool),
        typeof(PDFExtraWebView),
        new PropertyMetadata(false));

        public bool IsRemoveable
        {
            get { return (bool)GetValue(IsRemoveableProperty); }
            set { SetValue(IsRemoveableProperty, value); }
        }

        public static readonly DependencyProperty ExecuteActionCommandProperty = DependencyProperty.Register(
            nameof(ExecuteActionCommand),
            typeof(ICommand),
            typeof(PDFExtraWebView),
            new PropertyMetadata(null));

        public ICommand ExecuteActionCommand
        {
            get => (ICommand)GetValue(ExecuteActionCommandProperty);
            set => SetValue(ExecuteActionCommandProperty, value);
        }

        public static readonly DependencyProperty CartNameProperty = DependencyProperty.Register(
            nameof(CartName),
            typeof(string),
            typeof(PDFExtraWebView),
            new PropertyMetadata(string.Empty));

        public string CartName
        {
            get => (string)GetValue(CartNameProperty);
            set => SetValue(CartNameProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ApplyXButton();
        }

        private void ApplyXButton()
        {
            xButton = GetTemplateChild("CloseWebViewButton") as Button;
            if (xButton is not null)
            {
                xButton.Click += XButton_Click;
                return;
            }
            // A template without the close button therefore fails in OnApplyTemplate.
            throw new ArgumentNullException("CloseWebViewButton is missing");
        }

        private void XButton_Click(object sender, RoutedEventArgs e)
        {
            // The close is reported first, while the tracking data are still in place, and only
            // then is the browser destroyed and the control removed.
            TrackWebCardClosed();
            DestroyBrowser();
            RemoveControl();
        }

        private void RemoveControl()
        {
            // Without a Panel ancestor the control stays in the tree.
            var panel = this.ParentOfType<Panel>();
            if (panel is null)
            {
                return;
            }
            panel.RemoveChild(this);
        }

        private void PdfWebViewControl_WebViewInitialized(object sender, EventArgs e)
        {
            // Reports the WebView2 runtime version string that is installed.
            var runtimeVersion = CoreWebView2Environment.GetAvailableBrowserVersionString();
            ga4Analytics.TrackWebView2RuntimeVersion(runtimeVersion);
        }

        private void PdfWebViewControl_WebViewShown(object sender, EventArgs e)
        {
            var triggerdBy = GetTriggeredBy();
            trackingId = Guid.NewGuid();
            ga4Analytics.TrackWebCardShown(triggerdBy, trackingId);
        }        

        private void PdfWebViewControl_WebViewButtonClicked(object sender, WebViewEventArgs e)
        {
            // The command runs before the click is reported; if no command is bound, only the
            // report is sent.
            ExecuteActionCommand?.Execute(new PDFExtraWebViewEventArgs(e.Message, Host.ToString()));

            var triggeredBy = GetTriggeredBy();
            ga4Analytics.TrackWebCardButtonClicked(triggeredBy, trackingId);
        }

        private void TrackWebCardClosed()
        {
            var triggeredBy = GetTriggeredBy();
            ga4Analytics.TrackWebCardClosed(triggeredBy, trackingId);
        }

        private string GetTriggeredBy()
        {
            // For example, Host "Home" with CartName "Sale" gives "Home_Sale".
            return $"{Host}_{CartName}";
        }
    }
}
