using System;

namespace PDF
{
    // The half of PageRichText that 065's PagesProvider and page views (the text selection over the pages) call:
    // each hands its arguments to the engine and turns the engine's error code into an Error.
    public partial class PageRichText
    {
        /// <summary>
        /// The top and bottom points of the caret before the character at offset (after the
        /// previous one when atLineEnd), in page content coordinates.
        /// </summary>
        public unsafe void GetCaretPosition(int offset, bool atLineEnd, out Point top, out Point bottom)
        {
            double* points = stackalloc double[4];
            Error.ThrowIfError(Module1.PageRichTextGetCaretPosition(m_text, offset, atLineEnd, points));
            top = new Point(points[0], points[1]);
            bottom = new Point(points[2], points[3]);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The offset of the character at point (page content coordinates); with approximate, of
        /// the nearest one. False when no character is there.
        /// </summary>
        public unsafe bool GetOffset(Point point, bool approximate, out int offset)
        {
            int o = -1;
            Error.ThrowIfError(Module1.PageRichTextGetOffset(m_text, point.X, point.Y, approximate, &o));
            offset = o < 0 ? 0 : o;
            GC.KeepAlive(this);
            return o >= 0;
        }

        /// <summary>
        /// The range of the word at offset; false when there is no word there.
        /// </summary>
        public unsafe bool GetWordBoundaries(int offset, out int start, out int length)
        {
            int s = 0, l = 0;
            bool found = Module1.PageRichTextGetWordBoundaries(m_text, offset, &s, &l);
            start = s;
            length = l;
            GC.KeepAlive(this);
            return found;
        }

        /// <summary>
        /// The range of the paragraph at offset; false when there is no paragraph there.
        /// </summary>
        public unsafe bool GetParagraphBoundaries(int offset, out int start, out int length)
        {
            int s = 0, l = 0;
            bool found = Module1.PageRichTextGetParagraphBoundaries(m_text, offset, &s, &l);
            start = s;
            length = l;
            GC.KeepAlive(this);
            return found;
        }
    }
}
