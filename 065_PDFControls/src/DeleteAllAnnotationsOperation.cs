using PDF;
using PDF.Controls.Collections;
using System.Linq;


namespace PDF.Controls
{
    /// <summary>
    /// Removes every markup annotation from all pages and leaves other annotations in place.
    /// </summary>
    public class DeleteAllAnnotationsOperation : MultiPageOperation
    {
        public DeleteAllAnnotationsOperation(PagesCollection pages) : base(pages, 0, pages.Count - 1)
        {
        }

        protected override void ProcessPage(Page page)
        {
            // Removal passes false; the collection is enumerated while items are removed from it.
            foreach (var annotation in page.Annotations.OfType<MarkupAnnotation>())
            {
                page.RemoveAnnotation(annotation, false);
            }

            page.Serialize();
            TaskCompletionSource.SetResult(ProcessPageResult.Processed);
        }
    }
}
