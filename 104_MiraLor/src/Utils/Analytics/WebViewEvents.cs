/*
 * Event name for switching to the web view.
 */
namespace MiraLor.Utils.Analytics
{
    internal static class WebViewEvents
    {
        public const string switch_to_web_view = "switch_to_web_view";
    }
}
