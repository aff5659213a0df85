/*
 * Runs a per-page action over an inclusive range of pages, one page at a time, on the
 * synchronization context that calls Start. For each page, StartPageTask creates a fresh
 * completion source and schedules the page. ProcessPage then completes that source, either at once
 * or later from a collection event, and Start awaits it before moving on. A Break result ends the
 * loop early, and the document's interactive features stay off for the whole run.
 */
using PDF;
using PDF.Controls.Collections;
using System;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;

namespace PDF.Controls
{
    public abstract class MultiPageOperation
    {
        public PagesCollection Pages => mPages;
        public int StartPage => mStartPage;
        public int EndPage => mEndPage;
        public TaskCompletionSource<ProcessPageResult> TaskCompletionSource => mTaskCompletionSource;

        /// <summary>
        /// Both ends are clamped into 0..pages.Count and then ordered, so anchor 7 with cursor 2
        /// gives StartPage 2 and EndPage 7.
        /// </summary>
        internal MultiPageOperation(PagesCollection pages, int anchorPage, int cursorPage, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            if (anchorPage < 0)
            {
                anchorPage = 0;
            }

            if (anchorPage > pages.Count)
            {
                anchorPage = pages.Count;
            }

            if (cursorPage < 0)
            {
                cursorPage = 0;
            }

            if (cursorPage > pages.Count)
            {
                cursorPage = pages.Count;
            }

            mPages = pages;
            mStartPage = Math.Min(anchorPage, cursorPage);
            mEndPage = Math.Max(anchorPage, cursorPage);
            this.progress = progress;
            this.cancellationToken = cancellationToken;
        }

        public async Task Start()
        {
            var interactiveFeaturesEnabled = Pages.Document.InteractiveFeaturesEnabled;
            Pages.Document.InteractiveFeaturesEnabled = false;

            try
            {
                // Every page is processed through this scheduler, so Start needs a current
                // synchronization context; FromCurrentSynchronizationContext throws without one.
                var mainThreadScheduler = TaskScheduler.FromCurrentSynchronizationContext();
                // The divisor is at least 1, so a one-page range does not divide by zero. For
                // pages 0..4 it is 4, and page 2 reports 100*2/4 = 50, computed in integers before
                // it becomes a float.
                int pagesInRange = Math.Max(mEndPage - mStartPage, 1);

                for (int page = mStartPage; page <= mEndPage; ++page)
                {
                    // After clamping, EndPage can equal Pages.Count, which is one past the last
                    // page.
                    if (page == Pages.Count)
                    {
                        break;
                    }

                    cancellationToken.ThrowIfCancellationRequested();
                    progress?.Report(100 * (page - mStartPage) / pagesInRange);
                    await StartPageTask(page, mainThreadScheduler);
                    if (TaskCompletionSource.Task.Result == ProcessPageResult.Break)
                    {
                        break;
                    }
                }
            }
            finally
            {
                Pages.Document.InteractiveFeaturesEnabled = interactiveFeaturesEnabled;
            }
        }

        protected abstract void ProcessPage(Page page);

        protected Task StartPageTask(int pageNumber, TaskScheduler scheduler)
        {
            // There is a new source for each page. ProcessPage must complete it, or the await in
            // Start never returns.
            mTaskCompletionSource = new TaskCompletionSource<ProcessPageResult>();
            var completionSource = mTaskCompletionSource;

            // The continuation runs only when the token cancels this work. It then cancels the
            // captured source for this page, so the await in Start ends in cancellation even
            // though ProcessPage never ran.
            Task.Factory.StartNew(() =>
           {
               Page page = Pages[pageNumber];

               // An unloaded page is deferred: its number is kept, and OnCollectionChanged
               // processes it once a Replace notification finds it non-null.
               if (!Pages.IsLoaded(pageNumber)) //page isn't load yet
               {
                   mWaitedPage = pageNumber;
                   mPages.CollectionChanged += OnCollectionChanged;
                   return;
               }

               ProcessPage(page);

           }, cancellationToken, TaskCreationOptions.None, scheduler)
               .ContinueWith(t => completionSource.TrySetCanceled(), CancellationToken.None, TaskContinuationOptions.OnlyOnCanceled, TaskScheduler.Default);

            return mTaskCompletionSource.Task;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (args.Action != NotifyCollectionChangedAction.Replace)
            {
                throw new NotImplementedException();
            }

            Page page = Pages[mWaitedPage];

            if (page == null) //page isn't load yet
            {
                return;
            }

            Pages.CollectionChanged -= OnCollectionChanged;
            ProcessPage(page);
        }

        private int mStartPage;
        private int mEndPage;
        private PagesCollection mPages;
        private TaskCompletionSource<ProcessPageResult> mTaskCompletionSource;
        private int mWaitedPage;
        private IProgress<float> progress;
        private CancellationToken cancellationToken;
    }
}
