using System.Windows.Controls;

namespace PDFCommon.Views
{
    /// <summary>
    /// The pages side bar's view: the document's pages (its ItemsSource, the PagesCollection) as a
    /// list whose selected items are the pages that the page commands take.
    /// </summary>
    public class ThumbnailView : ListBox
    {
        public ThumbnailView()
        {
            SelectionMode = SelectionMode.Extended;
        }

        /// <summary>The pages changed (some were removed): the list and its selection are read again.</summary>
        public void RefreshPageSelection()
        {
            Items.Refresh();
        }
    }
}
