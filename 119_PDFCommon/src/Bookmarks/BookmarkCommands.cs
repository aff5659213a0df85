using System.Windows.Input;

namespace PDFCommon.Bookmarks
{
    /// <summary>
    /// The commands of a bookmark in the bookmarks panel, sent from the bookmark's right-click menu and handled by the
    /// panel's command bindings for the bookmark that has the focus.
    /// </summary>
    public static class BookmarkCommands
    {
        public static readonly RoutedCommand Rename = new RoutedCommand("Rename", typeof(BookmarkCommands));
        public static readonly RoutedCommand GoTo = new RoutedCommand("GoTo", typeof(BookmarkCommands));
        public static readonly RoutedCommand Delete = new RoutedCommand("Delete", typeof(BookmarkCommands));
        public static readonly RoutedCommand InsertChild = new RoutedCommand("InsertChild", typeof(BookmarkCommands));
        public static readonly RoutedCommand InsertSibling = new RoutedCommand("InsertSibling", typeof(BookmarkCommands));
        public static readonly RoutedCommand SetDestination = new RoutedCommand("SetDestination", typeof(BookmarkCommands));
        public static readonly RoutedCommand Actions = new RoutedCommand("Actions", typeof(BookmarkCommands));
    }
}
