using MiraLor.TagManager.Providers;

namespace PDFEditorApp.TagManager.Configurations
{
    /// <summary>
    /// The web cart that is shown in the embedded browser; Changed tells that it may differ now.
    /// </summary>
    public interface IWebView2CartConfigProvider : IChangeable
    {
        WebView2CartConfiguration GetWebView2RuntimeCartConfiguration();
    }
}
