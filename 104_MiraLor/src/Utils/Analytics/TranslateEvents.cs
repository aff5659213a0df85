/*
 * Event names for the translate view, its click and result, and entering and leaving translate
 * mode.
 */
namespace MiraLor.Utils.Analytics
{
    public static class TranslateEvents
    {
        public const string translate_view = "translate_view";
        public const string translate_clicked = "translate_clicked";
        public const string translate_result = "translate_result";
        public const string translate_mode_in = "translate_mode_in";
        public const string translate_mode_out = "translate_mode_out";
    }
}
