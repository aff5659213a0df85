/*
 * Event names for reporting the WebView2 runtime version and for the web card being shown, clicked
 * and closed.
 */
namespace MiraLor.Utils.Analytics
{
    public static class WebView2RuntimeEvents
    {
        public const string send_version = "send_version";
        public const string card_shown = "card_shown";
        public const string card_clicked = "card_clicked";
        public const string card_closed = "card_closed";
    }
}
