/*
 * Keeps one PagePresentation per page of a PagesCollection, in page order, and re-raises the pages
 * collection's add and remove changes as its own CollectionChanged events. The constructor builds
 * the initial list and subscribes to the pages collection, whose handler inserts, removes or
 * updates presentations at matching indices. The indexer attaches the current page on each read,
 * but enumeration does not. ReleasePresentations closes every presentation, unsubscribes and nulls
 * both fields, so it must be the last call made on the instance.
 */
using PDF.Controls.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace PDF.Controls.Collections
{
    public class PagePresentationsCollection : IReadOnlyList<PagePresentation>, INotifyCollectionChanged
    {
        private PagesCollection                 mPages;
        private List<PagePresentation>          mPresentations = new List<PagePresentation>();

        public PagePresentationsCollection(PagesCollection pages)
        {
            mPages = pages;
            // Sized to the page count so that index i of the presentations always pairs with page
            // i.
            mPresentations = new List<PagePresentation>(pages.Count);
            for (int i = 0; i < pages.Count; i++)
            {
                PagePresentation presentation = new PagePresentation();
                mPresentations.Add(presentation);

                // Only pages already loaded are attached here; the others keep an empty
                // presentation until the indexer reads that index.
                if (pages.IsLoaded(i))
                {
                    presentation.Page = pages[i];
                }
            }

            // Subscribe to page collection changes
            mPages.CollectionChanged += OnPagesCollectionChanged;
        }

        private void OnPagesCollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                // Update presentations for all new items
                for (int i = 0; i < e.NewItems.Count; i++)
                {
                    // A replace keeps the existing presentation objects and only swaps their Page,
                    // so no CollectionChanged event is raised for it.
                    mPresentations[e.NewStartingIndex + i].Page = (Page)e.NewItems[i];
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                List<PagePresentation> removedPresentations = new List<PagePresentation>();
                for (int i = 0; i < e.OldItems.Count; i++)
                {
                    PagePresentation removedPresentation =
                        mPresentations[e.OldStartingIndex + i];

                    removedPresentations.Add(removedPresentation);

                    if (removedPresentation != null)
                    {
                        // Clear and close removed presentations
                        removedPresentation.Page = null;
                        removedPresentation.Close();
                    }
                }

                // The range is removed only after the loop, so the loop's indices still point at
                // the old positions; for example, OldStartingIndex 2 with three items removes
                // positions 2, 3 and 4.
                mPresentations.RemoveRange(e.OldStartingIndex, e.OldItems.Count);

                // Raise event to mirror change on listeners
                CollectionChanged?.Invoke(this,
                    new NotifyCollectionChangedEventArgs(
                        NotifyCollectionChangedAction.Remove,
                        removedPresentations,
                        e.OldStartingIndex));
            }
            else if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Collect all new items
                List<PagePresentation> newPresentations = new List<PagePresentation>();
                for (int i = 0; i < e.NewItems.Count; i++)
                {
                    PagePresentation newPresentation = new PagePresentation();

                    // Inserting at NewStartingIndex + i keeps the new items contiguous and in the
                    // order of NewItems; for example, start 1 with two items fills positions 1 and
                    // 2. Their Page stays unset until the indexer reads them.
                    mPresentations.Insert(e.NewStartingIndex + i, newPresentation);
                    newPresentations.Add(newPresentation);
                }

                // Raise event to mirror change on listeners
                CollectionChanged?.Invoke(this,
                    new NotifyCollectionChangedEventArgs(
                        NotifyCollectionChangedAction.Add,
                        newPresentations,
                            e.NewStartingIndex));
            }
            else
            {
                // Move and Reset notifications from the pages collection are rejected.
                throw new NotSupportedException();
            }
        }

        private void OnPageContentChanged(object sender, EventArgs e)
        {
            Page page = (Page)sender;
            int pageIndex = Pages.IndexOf(page);

            if (mPresentations[pageIndex] != null)
            {
                // Mark as dirty :)
                mPresentations[pageIndex].SetDirty();
            }
        }

        public Document Document
        {
            get { return mPages.Document; }
        }
        public PagesCollection Pages
        {
            get { return mPages; }
        }
        /// <summary>
        /// Sets Presentation.Page from Pages[index] on every read, so callers always get the
        /// presentation bound to the page currently at that index.
        /// </summary>
        public PagePresentation this[int index]
        {
            get
            {
                PagePresentation presentation = mPresentations[index];
                presentation.Page = Pages[index];
                return presentation;
            }
        }
        public int Count
        {
            get { return mPresentations.Count; }
        }
        /// <summary>
        /// Yields presentations as stored, without setting their Page the way the indexer does.
        /// </summary>
        public IEnumerator<PagePresentation> GetEnumerator()
        {
            return mPresentations.GetEnumerator();
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Compares by reference and returns -1 when the item is absent; the loop bound uses the
        /// page count, which equals the presentation count while the two lists stay in step.
        /// </summary>
        public int IndexOf(PagePresentation item)
        {
            for (int i = 0; i < mPages.Count; i++)
            {
                if (item == mPresentations[i])
                {
                    return i;
                }
            }

            return -1;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void ReleasePresentations()
        {
            // A second call finds the list already nulled and returns without doing anything.
            if (mPresentations == null)
            {
                return;
            }

            for (int i = 0; i < this.Count; i++)
            {
                var presentation = mPresentations[i];
                if (presentation != null)
                {
                    presentation.Close();
                }

                mPresentations[i] = null;
            }

            // Unsubscribing first means later page changes no longer reach this instance.
            mPages.CollectionChanged -= OnPagesCollectionChanged;
            mPages = null;

            mPresentations = null;

            // Reset tells listeners that every presentation is gone, since no removed items are
            // reported.
            CollectionChanged?.Invoke(this,
                new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
