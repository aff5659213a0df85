/*
 * Plain data holder pairing a thumbnail page with an integer count.
 */
using System.Windows;
using System.Windows.Controls;

namespace PDFApp.Views
{
    public class PageDragPreview
    {
        public ThumbnailView.Thumbnail Page { get; set; }
        public int Count { get; set; }
    }
}
