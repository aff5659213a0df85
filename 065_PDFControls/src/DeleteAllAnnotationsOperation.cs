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
            // Removal passes false; the matching annotations are copied to a list before items are removed.
            foreach (var annotation in page.Annotations.OfType<MarkupAnnotation>().ToList())
            {
                page.RemoveAnnotation(annotation, false);
            }

            page.Serialize();
            TaskCompletionSource.SetResult(ProcessPageResult.Processed);
        }
    }
}
