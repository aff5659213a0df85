/*
 * Reads the text of a page through a native rich-text handle. It extracts ranges as strings,
 * reports the quadrilaterals that cover a range and finds every match of a search string. Each
 * query is a native call keyed by offset and length, whose result code goes to Error.ThrowIfError.
 * The handle is released through ReleaseText on Dispose, Cleanup or the non-disposing path.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;

namespace PDF
{
    public partial class PageRichText : IDisposable
    {
        private unsafe CPdfPageRichText* m_text;

        internal unsafe PageRichText(CPdfPageRichText* text)
        {
            m_text = text;
        }

        /// <summary>
        /// The text of the range; lines end in "\n".
        /// </summary>
        public unsafe string Extract(int offset, int length)
        {
            // The native call writes a character pointer into text. If it stays null the result is
            // an empty string; otherwise the string is read up to its terminating null character.
            char* text = null;
            Error.ThrowIfError(Module1.PageRichTextExtract(m_text, offset, length, &text));
            string result = text != null ? new string(text) : string.Empty;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// The quadrilaterals that cover the range, one per piece of a line.
        /// </summary>
        public unsafe List<Quadrilateral> Quadrilaterals(int offset, int length)
        {
            var quadrilaterals = new List<Quadrilateral>();
            uint count = 0;
            Error.ThrowIfError(Module1.PageRichTextGetQuadrilateralsCount(m_text, offset, length, &count));
            // One eight-double stack buffer is reused for every quadrilateral: the native call
            // refills it with four x,y pairs, which are copied into new Points before the next
            // index.
            double* corners = stackalloc double[8];
            for (uint i = 0; i < count; i++)
            {
                Error.ThrowIfError(Module1.PageRichTextGetQuadrilateral(m_text, offset, length, i, corners));
                quadrilaterals.Add(new Quadrilateral
                {
                    Point1 = new Point(corners[0], corners[1]),
                    Point2 = new Point(corners[2], corners[3]),
                    Point3 = new Point(corners[4], corners[5]),
                    Point4 = new Point(corners[6], corners[7])
                });
            }
            GC.KeepAlive(this);
            return quadrilaterals;
        }

        /// <summary>
        /// Every place where the text holds the searched string, in reading order; a match starts
        /// after the end of the one before it.
        /// </summary>
        public unsafe List<ContentRange> FindAll(string text, bool matchCase, bool matchWholeWord)
        {
            var matches = new List<ContentRange>();
            int offset = 0;
            // ContentLength calls into native code again on every pass. The loop stops at the end
            // of the content, on a negative match offset or on a non-positive match length.
            while (offset < ContentLength)
            {
                int matchOffset, matchLength;
                int error = Module1.PageRichTextFind(m_text, text, matchCase, matchWholeWord, offset, &matchOffset, &matchLength);
                Error.ThrowIfError(error);
                if (matchOffset < 0 || matchLength <= 0)
                    break;
                matches.Add(new ContentRange { Offset = matchOffset, Length = matchLength });
                // The next search starts right after this match. For example, a match at 3 with
                // length 4 moves the offset to 7, so overlapping matches are never reported.
                offset = matchOffset + matchLength;
            }
            GC.KeepAlive(this);
            return matches;
        }

        private void Cleanup()
        {
            ReleaseText();
        }

        /// <summary>
        /// Cast to int from the native result on each read; nothing is cached.
        /// </summary>
        public unsafe int ContentLength
        {
            get {
                var result = (int) Module1.jhq(m_text);
				GC.KeepAlive(this);
				return result;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseText();
            }
            else
            {
                ReleaseText();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
    }
}
