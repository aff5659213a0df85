/*
 * Event names for a document with missing fonts and for each missing font.
 */
namespace MiraLor.Utils.Analytics
{
    public static class MissingFontsEvents
    {
        public const string file_with_missing_fonts = "file_with_missing_fonts";
        public const string missing_font = "missing_font";
    }
}
