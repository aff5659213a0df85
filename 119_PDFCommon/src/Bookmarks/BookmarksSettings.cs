/*
 * Exposes the bookmark URI history as one static property whose getter and setter pass straight
 * through to SettingsHelper.
 */
using PDFCommon.Utils;
using System.Collections.Generic;

namespace PDFCommon.Bookmarks
{
    public static class BookmarksSettings
    {
        public static IEnumerable<string> URIHistoryList
        {
            get { return SettingsHelper.BookmarksUriHistoryList; }
            set { SettingsHelper.BookmarksUriHistoryList = value; }
        }
    }
}
