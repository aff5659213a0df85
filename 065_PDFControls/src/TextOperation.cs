/*
 * Holds back a per-page text action until the page's text exists. A null page completes as
 * Skipped, a page with text goes straight to ProcessText, and any other page waits for a
 * LayoutInvalidated event that brings its text.
 */
using System;
using System.Threading;
using PDF;
using PDF.Controls.Collections;
using System.Threading.Tasks;

namespace PDF.Controls
{
    public abstract class TextOperation : MultiPageOperation
    {
        public TextOperation(PagesCollection pages, int startPage, int endPage, IProgress<float> progress = null, CancellationToken cancellationToken = default) : base(pages, startPage, endPage, progress, cancellationToken)
        {
        }

        /// <summary>
        /// An override must complete TaskCompletionSource, since Start awaits it and this default
        /// leaves it pending.
        /// </summary>
        protected virtual void ProcessText(Page page)
        {
        }

        protected override void ProcessPage(Page page)
        {
            if (page is not null)
            {
                if (page.GetText(false) is null)
                {
                    page.LayoutInvalidated += OnPageContentChanged;
                }
                else
                {
                    ProcessText(page);
                }
            }
            else
            {
                TaskCompletionSource.SetResult(ProcessPageResult.Skipped);
            }
        }

        /// <summary>
        /// Runs on each layout invalidation and stays subscribed until the text is present, then
        /// calls ProcessText once.
        /// </summary>
        private void OnPageContentChanged(object sender, object e)
        {
            Page page = (Page)sender;
            var text = page.GetText(false);

            if (text is not null)
            {
                page.LayoutInvalidated -= OnPageContentChanged;
                ProcessText(page);
            }
        }
    }
}
