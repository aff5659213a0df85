/*
 * Holds the analytics event name for a loaded file with rich-text comments.
 */
namespace MiraLor.Utils.Analytics
{
    public static class ThreadedCommentsEvents
    {
        public const string loaded_file_with_rich_text_in_comments = "loaded_file_with_rich_text_in_comments";
    }
}
