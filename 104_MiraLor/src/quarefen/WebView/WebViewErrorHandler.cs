using System;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.WebView;

/// <summary>
/// Writes the errors of a hosted page to the log; the page's own view goes on.
/// </summary>
public class WebViewErrorHandler : IWebViewErrorHandler
{
    private readonly ILogger logger;

    public WebViewErrorHandler(ILogger logger)
    {
        this.logger = logger;
    }

    public void HandleError(Exception exception)
    {
        logger.LogError($"{nameof(WebViewErrorHandler)}: the hosted page failed.", exception);
    }

    public void HandleError(string message)
    {
        logger.LogError($"{nameof(WebViewErrorHandler)}: {message}");
    }
}
