/*
 * Creates the referral WebView the first time this presenter loads and disposes it on unload, so a
 * load after an unload builds a fresh control.
 */
using System.Windows;
using QuareFen.WebView;

namespace MiraLor.Referral.Cello;

internal class CelloReferralWebViewPresenter : System.Windows.Controls.ContentControl
{
    public CelloReferralWebViewPresenter()
    {
        Focusable = false;
        Loaded += CelloReferralWebViewPresenter_Loaded;
        Unloaded += CelloReferralWebViewPresenter_Unloaded;
    }

    private void CelloReferralWebViewPresenter_Loaded(object sender, RoutedEventArgs e)
    {
        if (Content is not null)
        {
            return;
        }

        var webView = new CelloReferralWebView();

        // The binding names no source, so it reads WebViewErrorHandler from the inherited
        // DataContext.
        webView.SetBinding(
            WebView.ErrorHandlerProperty,
            new System.Windows.Data.Binding("WebViewErrorHandler"));

        Content = webView;
    }

    private void CelloReferralWebViewPresenter_Unloaded(object sender, RoutedEventArgs e)
    {
        if (Content is CelloReferralWebView webView)
        {
            // Content is cleared before disposal, so the control has left the tree before it is
            // disposed.
            Content = null;
            webView.Dispose();
        }
    }
}
