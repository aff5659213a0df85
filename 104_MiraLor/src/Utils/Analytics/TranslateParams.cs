/*
 * Parameter keys for translation events: word and character counts, file size, limit flags,
 * outcome and error code, source and destination languages, reload or close state, and translated
 * pages and download.
 */
namespace MiraLor.Utils.Analytics
{
    public static class TranslateParams
    {
        public const string word_count = "word_count";
        public const string file_size_bytes = "file_size_bytes";
        public const string over_limit = "over_limit";
        public const string success = "success";
        public const string error_code = "error_code";
        public const string character_count = "character_count";
        public const string exceeded_words = "exceeded_words";
        public const string exceeded_limit = "exceeded_limit";
        public const string source_language = "source_language";
        public const string destination_language = "destination_language";
        public const string reloaded = "reloaded";
        public const string close = "close";
        public const string translated_pages = "translated_pages";
        public const string translation_downloaded = "translation_downloaded";
    }
}
