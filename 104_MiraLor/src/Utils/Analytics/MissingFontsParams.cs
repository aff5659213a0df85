/*
 * Parameter keys for the missing-font events: file extension and font name.
 */
namespace MiraLor.Utils.Analytics
{
    public static class MissingFontsParams
    {
        public const string file_ext = "file_ext";
        public const string font_name = "font_name";
    }
}
