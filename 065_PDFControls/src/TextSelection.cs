/*
 * Applies an action to a text selection that may span pages, given as anchor and cursor positions,
 * each a page and a character offset. SelectionOperation orders the two ends and hands each page's
 * slice to ExecTextOperation. It reports success, or the thrown exception, through the page's
 * completion source. ExtractTextOperation joins the slices into one string, and
 * TextMarkupOperation covers each slice with a text markup annotation.
 */
using System;
using System.Text;
using PDF;
using PDF.Controls.Annotations;
using PDF.Controls.Collections;

namespace PDF.Controls
{
    public abstract class SelectionOperation : TextOperation
    {
        private int mStartOffset;
        private int mEndOffset;

        /// <summary>
        /// The offsets follow page order, so anchor page 3 offset 10 with cursor page 1 offset 40
        /// gives start offset 40 and end offset 10. On a single page the smaller offset comes
        /// first.
        /// </summary>
        internal SelectionOperation(PagesCollection pages, int anchorPage, int anchorOffset, int cursorPage, int cursorOffset) : base (pages, anchorPage, cursorPage)
        {
            if (anchorPage < cursorPage)
            {
                mStartOffset = anchorOffset;
                mEndOffset = cursorOffset;
            }
            else if (anchorPage > cursorPage)
            {
                mStartOffset = cursorOffset;
                mEndOffset = anchorOffset;
            }
            else
            {
                mStartOffset = Math.Min(cursorOffset, anchorOffset);
                mEndOffset = Math.Max(cursorOffset, anchorOffset);
            }
        }

        protected override void ProcessText(Page page)
        {
            var text = page.GetText(true);

            int offset = 0;
            int len = text.ContentLength;

            // The start offset applies only on the start page and the end cut only on the end
            // page, so middle pages are taken whole. On one page with offsets 5 and 20, the slice
            // is offset 5, length 15.
            if (page == Pages[StartPage])
            {
                offset = mStartOffset;
            }

            // When EndPage was clamped to Pages.Count there is no end page, and the last page is
            // taken to its end.
            if (EndPage < Pages.Count && page == Pages[EndPage])
            {
                len = mEndOffset;
            }

            try
            {
                // An empty or reversed slice is skipped, but the page still counts as processed.
                if (len > offset)
                {
                    ExecTextOperation(page, offset, len - offset);
                }

                TaskCompletionSource.SetResult(ProcessPageResult.Processed);
            }
            catch (Exception ex)
            {
                // A failure faults this page's task, so the await in Start rethrows it.
                TaskCompletionSource.SetException(ex);
            }
        }

        protected abstract void ExecTextOperation(Page page, int offset, int len);
    }

    public class ExtractTextOperation : SelectionOperation
    {
        StringBuilder mText = new StringBuilder();

        public ExtractTextOperation(PagesCollection pages, int anchorPage, int anchorOffset, int cursorPage, int cursorOffset) : base(pages, anchorPage, anchorOffset, cursorPage, cursorOffset)
        {
        }

        protected override void ExecTextOperation(Page page, int offset, int len)
        {
            // Slices are joined with CRLF. The separator is added before the null checks, so a
            // page yielding no text still adds one.
            if (mText.Length > 0)
            {
                mText.Append("\r\n");
            }

            if (page is null)
            {
                return;
            }

            var text = page.GetText(true);

            if (text is null)
            {
                return;
            }

            var extractedStr = text.Extract(offset, len);
            extractedStr = extractedStr.Replace("\n", "\r\n");
            mText.Append(extractedStr);
        }

        public string Text => mText.ToString();
    }

    public class TextMarkupOperation<MarkupT> : SelectionOperation where MarkupT : PDF.TextMarkupAnnotation
    {
        public TextMarkupOperation(PagesCollection pages, int anchorPage, int anchorOffset, int cursorPage, int cursorOffset) : base(pages, anchorPage, anchorOffset, cursorPage, cursorOffset)
        {
            Color = System.Windows.Media.Colors.Pink;
        }

        protected override void ExecTextOperation(Page page, int offset, int len)
        {
            var text = page?.GetText();

            if (text is null)
            {
                return;
            }

            // The annotation is created with a zero rectangle and styled, and Configure may adjust
            // it. Only then are the quadrilaterals covering the slice added and the page
            // serialized.
            var markup = (MarkupT)page.AddAnnotation(GetAnnotationType(), 0, 0, 0, 0);
            markup.SetColor(Color.R, Color.G, Color.B);
            markup.Title = Author;

            if (Configure is not null)
            {
                Configure(Pages.Document, markup);
            }

            var quadrilaterals = text.Quadrilaterals(offset, len);

            foreach (var quad in quadrilaterals)
            {
                markup.AddQuadrilateral(quad.Point1.X, quad.Point1.Y, quad.Point2.X, quad.Point2.Y, quad.Point3.X, quad.Point3.Y, quad.Point4.X, quad.Point4.Y);
            }

            page.Serialize();
        }

        public System.Windows.Media.Color Color { get; set; }
        public string Author { get; set; }
        public ConfigureAnnotation<MarkupT> Configure { get; set; }

        /// <summary>
        /// Any class other than these four throws NotSupportedException, which ProcessText passes
        /// on to the page's task.
        /// </summary>
        private PDF.AnnotationType GetAnnotationType()
        {
            if (typeof(MarkupT) == typeof(PDF.HighlightAnnotation))
            {
                return PDF.AnnotationType.Highlight;
            }
            else if (typeof(MarkupT) == typeof(PDF.UnderlineAnnotation))
            {
                return PDF.AnnotationType.Underline;
            }
            else if (typeof(MarkupT) == typeof(PDF.StrikeOutAnnotation))
            {
                return PDF.AnnotationType.StrikeOut;
            }
            else if (typeof(MarkupT) == typeof(PDF.RedactAnnotation))
            {
                return PDF.AnnotationType.Redact;
            }

            throw new NotSupportedException("Unsupported annotation type");
        }
    }
}
