/*
 * Keeps an observable list of Thumbnail objects in step with a PagesCollection, one thumbnail per
 * page at the same index, each holding its page, page number and page label. Assigning Pages
 * rebuilds the list and subscribes to the collection's change and property events. Later
 * collection changes are mirrored by replacing, moving, removing, inserting or rebuilding
 * thumbnails. The Document property follows Pages.Document and listens for page-label changes so
 * it can refresh labels. A label lookup that throws leaves an empty label.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;
using PDF.Controls.Collections;
using PDF;

namespace PDF.Controls
{
    public class ThumbnailsCollection : ObservableCollection<Thumbnail>
    {
        Document _Document;
        PagesCollection _Pages;

        public ThumbnailsCollection()
        {

        }

        ~ThumbnailsCollection()
        {

        }

        public Document Document
        {
            get
            {
                return _Document;
            }
            private set
            {
                // Changing documents moves the PageLabelsChanged subscription to the new one and
                // refreshes every label. Thumbnails must therefore already exist for all pages
                // whenever a non-null document is set.
                if (_Document == value)
                    return;

                if (_Document != null)
                {
                    Document.PageLabelsChanged -= OnPagesLabelsChanged;
                }

                _Document = value;

                if (_Document != null)
                {
                    Document.PageLabelsChanged += OnPagesLabelsChanged;
                    UpdateLabels(0, Document.PageCount);
                }
            }
        }

        public PagesCollection Pages
        {
            get
            {
                return _Pages;
            }
            set
            {
                if (_Pages == value)
                    return;

                if (_Pages != null)
                {
                    _Pages.PropertyChanged -= OnPagesPropertyChanged;
                    _Pages.CollectionChanged -= OnPagesCollectionChanged;

                    // Thumbnails drop their page references before the old list is cleared.
                    for (int i = 0; i < Count; i++)
                        this[i].Page = null;

                    Clear();
                }

                // Document is cleared before the new pages are stored, and set again only after
                // one thumbnail per page exists. This order matters because the Document setter
                // calls UpdateLabels, which indexes thumbnails by page.
                Document = null;
                _Pages = value;

                if (_Pages != null)
                {
                    for (int i = 0; i < _Pages.Count; i++)
                    {
                        Thumbnail thumb = new Thumbnail();
                        thumb.PageNumber = i;
                        thumb.Page = _Pages[i];

                        // A page whose label lookup throws gets an empty label, while a null
                        // Document gives a null label.
                        try
                        {
                            thumb.Label = _Pages.Document?.GetPageLabel(i);
                        }
                        catch (Exception)
                        {
                            thumb.Label = string.Empty;
                        }
                        
                        Add(thumb);
                    }

                    _Pages.CollectionChanged += OnPagesCollectionChanged;
                    _Pages.PropertyChanged += OnPagesPropertyChanged;
                    Document = _Pages.Document;
                }
            }
        }

        void OnPagesPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Document")
                Document = Pages.Document;
        }

        void OnPagesLabelsChanged(object sender, PageRangeEventArgs e)
        {
            UpdateLabels(e.FromPage, e.ToPage);
        }

        void UpdateLabels(int fromPage, int toPage)
        {
            // toPage is inclusive, and the end is clamped to Pages.Count. For example, a call with
            // (0, PageCount) on 10 pages gives min(11, 10) = 10, covering indexes 0 to 9.
            int page = Math.Min(toPage + 1, Pages.Count);

            for (int i = fromPage; i < page; i++)
            {
                var thumb = this[i];

                try
                {
                    // PageNumber passes through -1 before taking i, so its value changes even when
                    // it already equals i.
                    thumb.PageNumber = -1;
                    thumb.PageNumber = i;
                    thumb.Label = Pages.Document?.GetPageLabel(i);
                }
                catch (Exception)
                {
                    thumb.Label = string.Empty;
                }
            }
        }

        void OnPagesCollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            // Events from any collection other than the current Pages are ignored.
            if (sender != Pages)
                return;

            if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                // Replace keeps the existing thumbnails and only swaps their pages; numbers and
                // labels are left as they are.
                for (int i = 0; i < e.NewItems.Count; i++)
                    this[e.NewStartingIndex + i].Page = (Page)e.NewItems[i];

                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Move)
            {
                // The affected span runs from the lower start index to the higher start plus the
                // moved count minus one. Moving one page from index 5 to 2 gives 2 to 5; those
                // thumbnails take the pages now at their indexes and get fresh labels.
                int from = Math.Min(e.OldStartingIndex, e.NewStartingIndex);
                int to = Math.Max(e.OldStartingIndex, e.NewStartingIndex) + e.OldItems.Count - 1;

                for (int i = from; i <= to && i < Pages.Count; i++)
                    this[i].Page = Pages[i];

                UpdateLabels(from, to);
                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Each pass removes at the same index because later thumbnails shift down; the
                // page reference is cleared after removal.
                for (int i = 0; i < e.OldItems.Count; i++)
                {
                    var item = this[e.OldStartingIndex];
                    RemoveItem(e.OldStartingIndex);
                    item.Page = null;
                }

                // Thumbnails from the removed index onward are renumbered and relabelled, since
                // their positions moved down.
                for (int i = e.OldStartingIndex; i < Count; i++)
                {
                    this[i].PageNumber = i;

                    string label = string.Empty;

                    try
                    {
                        label = Document.GetPageLabel(i);
                    }
                    catch (Exception)
                    {
                      
                    }

                    this[i].Label = label;
                }

                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                for (int i = 0; i < e.NewItems.Count; i++)
                {
                    Thumbnail thumb = new Thumbnail();
                    thumb.Page = (Page)e.NewItems[i];

                    // New thumbnails are inserted without a number or label. The loop below
                    // assigns both from the insert point to the end, because later pages shifted
                    // up.
                    Insert(e.NewStartingIndex + i, thumb);
                }

                for (int i = e.NewStartingIndex; i < Pages.Count; i++)
                {
                    this[i].PageNumber = i;

                    string label = string.Empty;

                    try
                    {
                        label = Pages.Document.GetPageLabel(i);
                    }
                    catch (Exception)
                    {

                    }

                    this[i].Label = label;
                }

                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Pages are cleared before Clear so removed thumbnails keep no page references;
                // thumbnails are then rebuilt from the current Pages.
                foreach (Thumbnail item in this)
                    item.Page = null;

                Clear();

                for (int i = 0; i < Pages.Count; i++)
                {
                    Thumbnail thumb = new Thumbnail();
                    thumb.Page = Pages[i];
                    Add(thumb);
                }

                // Labels are refreshed for every page; passing Pages.Count is clamped inside
                // UpdateLabels.
                UpdateLabels(0, Pages.Count);
                return;
            }
        }
    }
}
