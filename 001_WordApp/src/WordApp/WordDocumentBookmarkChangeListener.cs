/*
 * Adapts the bookmark manager's change callback to BookmarksViewModel by forwarding each
 * notification to OnBookmarksChanged. It does nothing if the view model is null.
 */
using System.Windows.Threading;

namespace WordApp
{
    using quarefen.wordbe;

    internal class WordDocumentBookmarkChangeListener : IWBEBookmarkManagerListener
    {
        private BookmarksViewModel Bookmarks { get; set; }

        public WordDocumentBookmarkChangeListener(BookmarksViewModel bookmarks)
        {
            Bookmarks = bookmarks;
        }

        public override void onBookmarksChanged()
        {
            Bookmarks?.OnBookmarksChanged();
        }
    }
}
