using System.Collections.Generic;
using System.Linq;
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
            DataContextChanged += (sender, e) =>
            {
                if (e.OldValue is PdfDocumentViewModel oldModel)
                    oldModel.PropertyChanged -= OnModelPropertyChanged;
                if (e.NewValue is PdfDocumentViewModel newModel)
                {
                    newModel.PropertyChanged += OnModelPropertyChanged;
                    PublishSelectedRanges(newModel);
                }
            };
        }

        /// <summary>While no page is selected, the current page is the selection.</summary>
        private void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(PdfDocumentViewModel.CurrentPage) && SelectedItems.Count == 0)
                PublishSelectedRanges((PdfDocumentViewModel)sender);
        }

        /// <summary>The pages changed (some were removed): the list and its selection are read again.</summary>
        public void RefreshPageSelection()
        {
            Items.Refresh();
        }

        /// <summary>
        /// A clicked page is shown in the document view; the selected pages go to the document's
        /// SelectedRanges as 1-based runs of consecutive pages (the current page when none is selected).
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (DataContext is not PdfDocumentViewModel model)
                return;

            if (e.AddedItems.Count > 0 && Items.IndexOf(e.AddedItems[e.AddedItems.Count - 1]) is int clicked && clicked >= 0)
                PDFApplication.MainWindow?.DocumentView.GoToPage(clicked, true);

            PublishSelectedRanges(model);
        }

        private void PublishSelectedRanges(PdfDocumentViewModel model)
        {
            var pages = SelectedItems.Cast<object>().Select(item => Items.IndexOf(item) + 1).Where(page => page > 0).OrderBy(page => page).ToList();
            if (pages.Count == 0)
                pages.Add(model.CurrentPage + 1);

            var ranges = new List<PageRange>();
            foreach (int page in pages)
            {
                if (ranges.Count > 0 && ranges[ranges.Count - 1].PageTo + 1 == page)
                    ranges[ranges.Count - 1] = new PageRange(ranges[ranges.Count - 1].PageFrom, page);
                else
                    ranges.Add(new PageRange(page));
            }

            model.SelectedRanges = ranges;
        }
    }
}
