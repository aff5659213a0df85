/*
 * Steps through text search matches one at a time across all pages, forward or backward. The
 * search wraps past the last or first page and stops once it comes back to its start. Reset sets
 * the text, flags and start page. Next and Previous then run a loop on the thread pool that waits,
 * page by page, for a SearchResultsLoader working on the UI scheduler. The loop works on local
 * copies of the state, and a UI continuation writes them back and raises PositionChanged unless
 * the search was canceled.
 */
namespace PDF.Controls
{
using PDF;
    using PDF.Controls.Collections;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Threading;

    public class SearchResultsIterator
    {
        public int StartPage { get; private set; } = 0;
        public int StartResult { get; private set; } = 0;
        public int CurrentPage { get; private set; } = 0;
        public int CurrentResult { get; private set; }
        public string SearchedText { get; private set; }
        public SearchFlags SearchFlags { get; private set; }
        public bool AnyTextFound { get; private set; }
        public IReadOnlyList<ContentRange> CurrentPageMatches { get; private set; } = new List<ContentRange>();
        public event EventHandler PositionChanged;

        public SearchResultsIterator(PagesCollection pages)
        {
            mPages = pages;
        }

        /// <summary>
        /// Yields true with CurrentPage and CurrentResult on the found match, and false once the
        /// search has wrapped back to its start. A UI-thread caller must await this task rather
        /// than block on it, because the loop waits for loaders that run on that thread.
        /// </summary>
        private Task<bool> Search(bool forward)
        {
            // A repeated call in the same direction shares the running search. A call in the other
            // direction cancels that search first.
            if (mTask != null)
            {
                if (mSearchForward == forward)
                {
                    return mTask;
                }

                Cancel();
            }

            // Turning around makes the current match the new start point and forgets any earlier
            // wrap, so the next full circle is measured from here.
            if (mSearchForward != forward)
            {
                StartPage = CurrentPage;
                StartResult = CurrentResult;
                mSearchForward = forward;
                mCanExit = false;
            }

            mCancellationtokenSource = new CancellationTokenSource();
            var ct = mCancellationtokenSource.Token;
            var mainThreadScheduler = TaskScheduler.FromCurrentSynchronizationContext();

            // The state is copied into locals so the background loop never touches the iterator's
            // properties; only the continuation commits them.
            var currentPage = CurrentPage;
            var currentResult = CurrentResult;
            var endPage = StartPage;
            var endResult = StartResult;
            var pageChanged = mPageChanged;
            var pages = mPages;
            var mainThreadDispatcher = Dispatcher.CurrentDispatcher;
            var canExit = mCanExit;
            var searchedText = SearchedText;
            var searchFlags = SearchFlags;
            var matches = CurrentPageMatches;
            var anyTextFound = AnyTextFound;

            mTask = Task.Run(() =>
            {
                while (true)
                {
                    ct.ThrowIfCancellationRequested();
                    var loader = new SearchResultsLoader(pages, currentPage, searchedText, searchFlags);
                    // Blocks this pool thread until the loader delivers the page's matches or is
                    // canceled.
                    var results = loader.LoadAsync(ct, mainThreadScheduler).Result;
                    matches = results.Matches;
                    anyTextFound |= results.TextFound;

                    // This check applies only after a wrap, back on the start page. A start index
                    // outside this page's matches, such as -1 after Reset, ends the search with
                    // currentResult -1. Reaching the start index itself also ends it.
                    if (canExit && currentPage == endPage)
                    {
                        if (endResult < 0 || endResult >= matches.Count)
                        {
                            currentResult = -1;
                            canExit = false;
                            return false;
                        }

                        if (endResult == currentResult)
                        {
                            canExit = false;
                            return false;
                        }
                    }

                    // On entering a page, the index is set just outside the match list. The step
                    // below then lands on the first match going forward (-1 to 0), or on the last
                    // going backward (3 matches: 3 to 2).
                    if (pageChanged)
                    {
                        if (forward)
                        {
                            currentResult = -1;
                        }
                        else
                        {
                            currentResult = matches.Count;
                        }
                        pageChanged = false;
                    }

                    if (forward)
                    {
                        if (++currentResult < matches.Count)
                        {
                            return true;
                        }

                        pageChanged = true;

                        if (++currentPage >= pages.Count)
                        {
                            canExit = true;
                            currentPage = 0;
                        }
                    }
                    else
                    {
                        if (--currentResult >= 0)
                        {
                            return true;
                        }

                        pageChanged = true;

                        if (--currentPage < 0)
                        {
                            canExit = true;
                            currentPage = pages.Count - 1;
                        }
                    }
                }
            }, ct).ContinueWith(search =>
            {
                // A canceled search writes nothing back.
                if (ct.IsCancellationRequested)
                {
                    return search.Result;
                }

                mCanExit = canExit;
                mTask = null;
                mPageChanged = pageChanged;
                CurrentPage = currentPage;
                CurrentResult = currentResult;
                CurrentPageMatches = matches;
                AnyTextFound = anyTextFound;
                PositionChanged?.Invoke(this, EventArgs.Empty);
                return search.Result;
            }, mainThreadScheduler);

            // The returned task is the continuation, so it completes only after the position is
            // committed and PositionChanged has fired.
            return mTask;
        }

        /// <summary>
        /// Throws IndexOutOfRangeException for a page outside the collection. StartResult -1 ends
        /// the search on its first return to the start page, after each page's matches have been
        /// visited once.
        /// </summary>
        public void Reset(int startPage, string searchedText, SearchFlags flags)
        {
            Cancel();

            if (startPage < 0 || startPage >= mPages.Count)
            {
                throw new IndexOutOfRangeException();
            }

            StartPage = startPage;
            CurrentPage = startPage;
            CurrentResult = -1;
            StartResult = -1;
            mSearchForward = true;
            mPageChanged = true;
            mCanExit = false;
            SearchedText = searchedText;
            SearchFlags = flags;
            AnyTextFound = false;
        }

        public Task<bool> Next()
        {
            return Search(true);
        }

        public Task<bool> Previous()
        {
            return Search(false);
        }

        /// <summary>
        /// Dropping the task and source makes the next call start a fresh search from the last
        /// committed position.
        /// </summary>
        public void Cancel()
        {
            if (mCancellationtokenSource == null)
            {
                return;
            }

            mCancellationtokenSource.Cancel();
            mCancellationtokenSource = null;
            mTask = null;
        }

        /// <summary>
        /// True once the search has wrapped past an end of the document since the start point was
        /// set.
        /// </summary>
        private bool mCanExit;
        private PagesCollection mPages;
        private CancellationTokenSource mCancellationtokenSource;
        private Task<bool> mTask;
        private bool mSearchForward;
        /// <summary>
        /// When true, the next search starts at the edge of CurrentPage instead of continuing from
        /// CurrentResult.
        /// </summary>
        private bool mPageChanged = true;

        /// <summary>
        /// Loads one page's matches on the UI scheduler, first waiting for the page and its text to
        /// load if needed. It completes its task with the results or with cancellation.
        /// </summary>
        private class SearchResultsLoader
        {
            private int mPage;
            private PagesCollection mPages;
            private string mSearchedText;
            private SearchFlags mSearchFlags;
            private CancellationToken mCancellationToken;
            private TaskCompletionSource<SearchResults> mTaskCompletionSource = new TaskCompletionSource<SearchResults>();

            public SearchResultsLoader(PagesCollection pages, int page, string searchedText, SearchFlags searchFlags)
            {
                mPage = page;
                mPages = pages;
                mSearchedText = searchedText;
                mSearchFlags = searchFlags;
            }

            public Task<SearchResults> LoadAsync(CancellationToken cancellationToken, TaskScheduler scheduler)
            {
                mCancellationToken = cancellationToken;

                // On cancellation the task is canceled at once, and any pending event
                // subscriptions are removed on the UI scheduler.
                cancellationToken.Register(() =>
                {
                    mTaskCompletionSource.TrySetCanceled();
                    Task.Factory.StartNew(Unsubscribe, CancellationToken.None, TaskCreationOptions.None, scheduler);
                });

                Task.Factory.StartNew(() => { UpdateResults(); }, cancellationToken, TaskCreationOptions.None, scheduler);

                return mTaskCompletionSource.Task;
            }

            private void UpdateResults()
            {
                if (mCancellationToken.IsCancellationRequested)
                {
                    mTaskCompletionSource.TrySetCanceled();
                    return;
                }

                Page page = mPages[mPage];

                if (page == null) //page isn't load yet
                {
                    mPages.CollectionChanged += OnPagesCollectionChanged;
                    return;
                }

                // Null text with TextLoaded false is treated as not loaded yet, so the page's next
                // layout invalidation retries. With TextLoaded true the page yields an empty
                // result with no text.
                var text = page.GetText(false);
                if (text == null)
                {
                    if (!page.TextLoaded)
                    {
                        page.LayoutInvalidated += OnPageLayoutInvalidated;
                        return;
                    }

                    mTaskCompletionSource.SetResult(new SearchResults(new List<ContentRange>(), false));
                    return;
                }

                bool matchCase = (mSearchFlags & SearchFlags.MatchCase) == SearchFlags.MatchCase;
                bool matchWholeWord = (mSearchFlags & SearchFlags.MatchWholeWord) == SearchFlags.MatchWholeWord;
                var matches = text.FindAll(mSearchedText, matchCase, matchWholeWord);
                // TextFound reports whether the page has any content, whether or not it matched.
                mTaskCompletionSource.SetResult(new SearchResults(matches, text.ContentLength > 0));
            }

            private void OnPagesCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
            {
                if (args.Action != NotifyCollectionChangedAction.Replace)
                {
                    throw new NotImplementedException();
                }

                mPages.CollectionChanged -= OnPagesCollectionChanged;
                UpdateResults();
            }

            private void Unsubscribe()
            {
                mPages.CollectionChanged -= OnPagesCollectionChanged;
                var page = mPages[mPage];
                if (page != null)
                {
                    page.LayoutInvalidated -= OnPageLayoutInvalidated;
                }
            }

            /// <summary>
            /// Unsubscribing first makes each wait fire once; UpdateResults subscribes again if the
            /// text is still missing.
            /// </summary>
            private void OnPageLayoutInvalidated(object sender, object e)
            {
                ((Page)sender).LayoutInvalidated -= OnPageLayoutInvalidated;
                UpdateResults();
            }
        }
    }
}
