/*
 * Popup event names for shown, clicked and automatic close.
 */
namespace MiraLor.Utils.Analytics
{
    public static class PopupEvents
    {
        public const string popup_shown = "popup_shown";
        public const string popup_clicked = "popup_clicked";
        public const string popup_auto_close = "popup_auto_close";
    }
}
