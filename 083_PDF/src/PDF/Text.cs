using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using CLSCompliantAttribute = System.CLSCompliantAttribute;
using IDisposable = System.IDisposable;

namespace PDF
{
    /// <summary>
    /// Wraps CPdfText object that contain a character stream 
    /// represents the logical content of a PDF page.
    /// </summary>
    public partial class Text
        : IDisposable
    {
        /// <summary>
        /// Raw pointer to the native text object; every member below dereferences it through
        /// Module1 calls, so it must stay valid until Release runs.
        /// </summary>
        protected unsafe CPdfText* m_pText;

        /// <summary>
        /// Returns a pointer to the wrapped CPdfText object.
        /// </summary>
        /// <remarks>This method is useful only for the internal usage.</remarks>
        public unsafe CPdfText* PdfText() { return this.m_pText; }

        void Destroy()
        {
            Release();
        }

        /// <summary>
        /// Sets the cursor to the @position. If @keep_anchor_position is false
        /// then any selection is cleared.
        /// </summary>
        /// <param name="position">The new position where the cursor is to appear.</param>
        /// <param name="keepAnchorPosition">If true then keep the anchor position. Otherwise move both the cursor and the anchor,
        ///                              clearing any selection</param>
        public void SetCursor(int position, [MarshalAs(UnmanagedType.U1)] bool keepAnchorPosition)
        {
            SetCursor(position, keepAnchorPosition, false);
        }

        /// <summary>
        /// Gets the length of text in this CPdfText  dataset.
        /// </summary>
        public unsafe int Length
        {
            get
            {
                int length = (int)Module1.ihe(m_pText);
                // Keeps this wrapper reachable until the native call returns, so a finalizer
                // cannot release m_pText while the call is still reading it.
                GC.KeepAlive(this);
                return length;
            }
        }

        /// <summary>
        /// Gets the number of lines in this CPdfText  dataset.
        /// </summary>
        public unsafe int Lines
        {
            get
            {
                int lines = Module1.ihc(m_pText);
                GC.KeepAlive(this);
                return lines;
            }
        }

        /// <summary>
        /// Returns line index for given text offset in this CPdfText. 
        /// The character at the offset is contained in (or begins) the specified line.
        /// </summary>
        /// <param name="offset">The text offset.</param>
        public unsafe int GetLineIndex(int offset)
        {
            // The offset is cast to ulong, so a negative offset arrives as a very large value; a
            // negative result is then turned into an error by the check below.
            int index = Module1.igz(m_pText, (ulong)offset);
            if (index < 0)
            {
                // A negative index from the native lookup is reported as error code -996 instead
                // of being returned to the caller.
                Error.ThrowIfError(-996);
            }
            GC.KeepAlive(this);
            return index;
        }

        /// <summary>
        /// Returns character position for given line index.
        /// </summary>
        /// <param name="line">The line index.</param>
        public unsafe int GetLineStart(int line)
        {
            int count = Module1.ihc(m_pText);
            GC.KeepAlive(this);
            // Both bounds are checked here, so a negative line never reaches the native call
            // cast to ulong as a very large index.
            if (line < 0 || line >= count)
            {
                // Same -996 code that GetLineIndex uses for a failed lookup.
                Error.ThrowIfError(-996);
            }
            int start = Module1.igy(m_pText, (ulong)line);
            GC.KeepAlive(this);
            return start;
        }

        /// <summary>
        /// Returns the end character position for given line index.
        /// </summary>
        /// <param name="line">The line index.</param>
        public unsafe int GetLineEnd(int line)
        {
            int count = Module1.ihc(m_pText);
            GC.KeepAlive(this);
            if (line < 0 || line >= count)
            {
                Error.ThrowIfError(-996);
            }
            // Mirrors GetLineStart: the line count is read first so an out-of-range index fails
            // before the native end lookup.
            int end = Module1.igx(m_pText, (ulong)line);
            GC.KeepAlive(this);
            return end;
        }

        /// <summary>
        /// Lets Release run even when the native side has raised a corrupted-state exception during
        /// teardown.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches call Release, so explicit disposal and finalization free the native
            // text the same way.
            if (disposing)
            {
                Release();
                return ;
            }
            Release();
        }

        /// <summary>
        /// Releases memory associated with this object.  After the object has been 
        /// disposed you should not use it in any way.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Release has already run, so the finalizer is skipped to avoid a second release.
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
