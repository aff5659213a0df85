using System;

namespace QuareFen.WebView;

/// <summary>
/// Told by a web view of the errors of the page that it hosts.
/// </summary>
public interface IWebViewErrorHandler
{
    void HandleError(Exception exception);

    void HandleError(string message);
}
