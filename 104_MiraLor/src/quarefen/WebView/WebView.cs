using System;
using Microsoft.Web.WebView2.Core;

namespace QuareFen.WebView;

/// <summary>
/// The suite's browser control: WebView2, telling its users whether the browser engine started
/// (CoreWebView2InitializationCompletedSuccessfully, or CoreWebView2InitializationFailed when it
/// could not, e.g. without the WebView2 runtime).
/// </summary>
public class WebView : Microsoft.Web.WebView2.Wpf.WebView2
{
    public WebView()
    {
        CoreWebView2InitializationCompleted += OnCoreWebView2InitializationCompleted;
    }

    public event EventHandler CoreWebView2InitializationCompletedSuccessfully;

    public event EventHandler CoreWebView2InitializationFailed;

    /// <summary>
    /// Runs once the engine has started, before CoreWebView2InitializationCompletedSuccessfully.
    /// </summary>
    protected virtual void OnCoreWebView2InitializationSucceeded()
    {
    }

    private void OnCoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
    {
        if (e.IsSuccess)
        {
            OnCoreWebView2InitializationSucceeded();
            CoreWebView2InitializationCompletedSuccessfully?.Invoke(this, EventArgs.Empty);
        }
        else
        {
            CoreWebView2InitializationFailed?.Invoke(this, EventArgs.Empty);
        }
    }
}
