/*
 * Keeps a flat, observable list of markup-annotation comments that mirrors a PagesCollection, with
 * each page's comments kept together and ordered by page number. Setting Pages detaches from the
 * old collection and its pages, clears the list, then subscribes to the new collection and to each
 * non-null page's annotation events and builds that page's comments. Add, Remove and Replace
 * changes on the pages collection attach or detach page handlers and add or drop that page's
 * comments. Any annotation event on a page re-syncs only that page's run of entries.
 * RemovePageComments and UpdatePageComments both depend on each page's entries being contiguous.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using PDF;
using System.Linq;

namespace PDF.Controls.Collections
{
    /// <summary>
    /// A copy of one markup annotation's fields, taken when its page was last synced; the setters
    /// are internal, so only this assembly fills them.
    /// </summary>
    public class Comment
    {
        public string Author
        {
            get;
            internal set;
        }

        public string Text
        {
            get;
            internal set;
        }

        public ObjectId PageId
        {
            get;
            internal set;
        }

        public ObjectId AnnotationId
        {
            get;
            internal set;
        }

        /// <summary>
        /// Holds the runtime type of the annotation object, which may be a subclass of
        /// MarkupAnnotation.
        /// </summary>
        public Type AnnotationType
        {
            get;
            internal set;
        }

        /// <summary>
        /// Copied unchanged from the annotation's Date string; it is not parsed here.
        /// </summary>
        public string ModificationTime
        {
            get;
            internal set;
        }
    }

    public class CommentsCollection : ObservableCollection<Comment>
    {
        public PagesCollection Pages
        {
            get
            {
                return mPages;
            }

            set
            {
                // Only pages the old collection reports as loaded and non-null are unsubscribed
                // here; the new collection's pages are checked only for null.
                if (mPages != null)
                {
                    mPages.CollectionChanged -= OnPagesChanged;

                    for (int i = 0; i < mPages.Count; i++)
                    {
                        if (mPages.IsLoaded(i) && mPages[i] != null)
                        {
                            var page = mPages[i];
                            page.AnnotationChanged -= OnPageContentChanged;
                            page.AnnotationInserted -= OnPageContentChanged;
                            page.AnnotationRemoved -= OnPageContentChanged;
                        }
                    }
                }

                // The list is emptied and the scan counter reset before the swap, so comments from
                // the old pages never sit beside those of the new ones.
                this.Clear();
                NextPageToLoad = 0;
                mPages = value;

                if (mPages != null)
                {
                    mPages.CollectionChanged += OnPagesChanged;

                    for (int i = 0; i < mPages.Count; i++)
                    {
                        if (mPages[i] != null)
                        {
                            var page = mPages[i];
                            page.AnnotationChanged += OnPageContentChanged;
                            page.AnnotationInserted += OnPageContentChanged;
                            page.AnnotationRemoved += OnPageContentChanged;
                            // Pages are visited in ascending index order, so each page's run of
                            // comments is appended after the runs of earlier pages.
                            UpdatePageComments(i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear search on the page and annotation pair; returns -1 when no comment matches both.
        /// </summary>
        public int IndexOf(ObjectId page, ObjectId annotation)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].PageId == page && this[i].AnnotationId == annotation)
                    return i;
            }

            return -1;
        }

        private void OnPagesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Replace pairs OldItems[i] with NewItems[i] by position and loops over the count of
            // NewItems; any action other than Replace, Remove or Add, such as Move or Reset,
            // throws NotImplementedException.
            if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                for (int i = 0; i < e.NewItems.Count; i++)
                {
                    if (e.OldItems[i] != null)
                    {
                        var page = (Page)e.OldItems[i];
                        page.AnnotationChanged -= OnPageContentChanged;
                        page.AnnotationInserted -= OnPageContentChanged;
                        page.AnnotationRemoved -= OnPageContentChanged;
                        RemovePageComments(page.Id);
                    }

                    if (e.NewItems[i] != null)
                    {
                        var page = (Page)e.NewItems[i];
                        page.AnnotationChanged += OnPageContentChanged;
                        page.AnnotationInserted += OnPageContentChanged;
                        page.AnnotationRemoved += OnPageContentChanged;
                        // NewStartingIndex + i is the page's current position in the collection,
                        // and UpdatePageComments uses that position to index Pages.
                        UpdatePageComments(e.NewStartingIndex + i);
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                for (int i = 0; i < e.OldItems.Count; i++)
                {
                    var page = e.OldItems[i] as Page;
                    if (page != null)
                    {
                        page.AnnotationChanged -= OnPageContentChanged;
                        page.AnnotationInserted -= OnPageContentChanged;
                        page.AnnotationRemoved -= OnPageContentChanged;
                        RemovePageComments(page.Id);
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Add)
            {
                for (int i = 0; i < e.NewItems.Count; i++)
                {
                    var page = e.NewItems[i] as Page;
                    if (page != null)
                    {
                        page.AnnotationChanged += OnPageContentChanged;
                        page.AnnotationInserted += OnPageContentChanged;
                        page.AnnotationRemoved += OnPageContentChanged;
                        UpdatePageComments(e.NewStartingIndex + i);
                    }
                }
            }
            else
                throw new NotImplementedException();
        }

        /// <summary>
        /// Removes the contiguous run of entries for one page: RemoveAt shifts the next entry into
        /// slot i, so i is not advanced, and the first non-matching entry after a removal ends the
        /// scan. For [A, B, B, C] and page B, slot 1 is removed twice, then C ends the loop.
        /// </summary>
        private void RemovePageComments(ObjectId pageId)
        {
            bool removed = false;

            int i = 0;
            while (i < this.Count)
            {
                if (this[i].PageId == pageId)
                {
                    this.RemoveAt(i);
                    removed = true;
                    continue;
                }
                else if (removed)
                    return;

                i++;
            }
        }

        private void OnPageContentChanged(object sender, object e)
        {
            // The sender is the page that raised the event; its position is looked up again with
            // IndexOf on every event, so later page reordering does not matter.
            PDF.Page page = (PDF.Page)sender;
            UpdatePageComments(mPages.IndexOf(page));
        }

        /// <summary>
        /// Finds where this page's run starts, overwrites the run's existing entries in order,
        /// inserts an entry when the next one belongs to another page, and then deletes any
        /// leftover entries. Example: a page had three comments and now has two annotations with
        /// reserved ids, so two entries are overwritten and the third is removed.
        /// </summary>
        private void UpdatePageComments(int pageNumber)
        {
            int index = IndexOfFirstPageComment(pageNumber);

            var page = Pages[pageNumber];
            if (page != null)
            {
                foreach (var annotation in page.Annotations.OfType<MarkupAnnotation>())
                {
                    // Only markup annotations with a reserved id become comments; all others on
                    // the page are skipped.
                    if (annotation.HasReservedId)
                    {
                        var comment = new Comment();
                        comment.Text = annotation.Contents;
                        comment.Author = annotation.Title;
                        comment.PageId = page.Id;
                        comment.AnnotationId = annotation.Id;
                        comment.AnnotationType = annotation.GetType();
                        comment.ModificationTime = annotation.Date;
                        // Assigning through the indexer raises a Replace notification, so an
                        // unchanged run does not remove and re-add items in bound views.
                        if (index < this.Count && this[index].PageId == page.Id)
                            this[index] = comment;
                        else
                            this.Insert(index, comment);
                        index++;
                    }
                }

                // Entries still tagged with this page after the last written annotation are stale
                // and are removed.
                while (index < this.Count && this[index].PageId == page.Id)
                    this.RemoveAt(index);

                ForcePagesLoading();
            }
        }

        /// <summary>
        /// Moves NextPageToLoad forward past every page that is non-null or reported as loaded, and
        /// stops at the first page that is both null and not loaded. Only the Pages setter resets
        /// the counter.
        /// </summary>
        private void ForcePagesLoading()
        {
            while (NextPageToLoad < Pages.Count)
            {
                if (Pages[NextPageToLoad] == null && !Pages.IsLoaded(NextPageToLoad))
                    return;

                NextPageToLoad++;
            }
        }

        /// <summary>
        /// Returns the first position whose comment belongs to a page numbered pageNumber or
        /// higher, or Count if there is none. The page number is looked up once per run of equal
        /// PageIds. Example: entries for pages 0, 0 and 2 with pageNumber 1 return 2, where page
        /// 1's comments belong.
        /// </summary>
        private int IndexOfFirstPageComment(int pageNumber)
        {
            ObjectId currentPageId = default(ObjectId);
            int seqPageNumber = -1;

            int pos;

            for (pos = 0; pos < this.Count; pos++)
            {
                if (this[pos].PageId != currentPageId)
                {
                    currentPageId = this[pos].PageId;
                    seqPageNumber = Pages.Document.GetPageNumberById(currentPageId);
                }

                if (seqPageNumber >= pageNumber)
                    break;
            }

            return pos;
        }

        private PagesCollection mPages;
        /// <summary>
        /// Index of the first page that ForcePagesLoading has not yet moved past.
        /// </summary>
        private int NextPageToLoad;
    }
}
