/*
 * Carries the web cart URL template, cart name and removable flag exactly as given. Unlike the
 * sibling configuration types it applies no defaults, so a null template passes through.
 */
namespace PDFEditorApp.TagManager.Configurations
{
    public class WebView2CartConfiguration
    {
        public WebView2CartConfiguration(string cartUrlTemplate, string cartName, bool isRemoveable)
        {
            CartUrlTemplate = cartUrlTemplate;
            CartName = cartName;
            IsRemoveable = isRemoveable;
        }

        public string CartUrlTemplate { get; }

        public string CartName { get; }

        public bool IsRemoveable { get; }
    }
}
