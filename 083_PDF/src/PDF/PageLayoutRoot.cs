/*
 * Layout root for a page. It adds image insertion overloads that fill in default arguments, and
 * page-level commands that push edits into the page contents or restore the page. Each command
 * passes the native page root pointer to a native call and sends its result code to
 * Error.ThrowIfError.
 */
using System;

namespace PDF
{
    public partial class PageLayoutRoot : LayoutRoot
    {
        internal unsafe PageLayoutRoot(CPdfPageLayoutRoot* layout)
            : base((CPdfLayoutRoot*)layout)
        {
        }

        internal unsafe CPdfPageLayoutRoot* PdfPageLayout
        {
            get { return (CPdfPageLayoutRoot*) PdfLayoutElement; }
        }

        /// <summary>
        /// Forwards with null for both trailing arguments of the full matrix overload.
        /// </summary>
        public ImageLayout InsertImage(Matrix matrix, ObjectId id)
        {
            return InsertImage(matrix, id, null, null);
        }

        public ImageLayout InsertImage(Point pt, ObjectId id)
        {
            // Uses a scale of 0 and null for both trailing arguments; the overload below passes
            // its caller's scale instead.
            return InsertImage(pt, id, 0, null, null);
        }

        public ImageLayout InsertImage(Point pt, ObjectId id, double scale)
        {
            return InsertImage(pt, id, scale, null, null);
        }

        public unsafe void UpdatePageContents()
        {
            Error.ThrowIfError(Module1.jfz((CPdfPageLayoutRoot*) PdfLayoutElement));
			GC.KeepAlive(this);
		}

        public unsafe void UpdateForegroundContents()
        {
            Error.ThrowIfError(Module1.jfy((CPdfPageLayoutRoot*) PdfLayoutElement));
			GC.KeepAlive(this);
		}

        public unsafe void RecoverPage()
        {
            Error.ThrowIfError(Module1.jfx((CPdfPageLayoutRoot*) PdfLayoutElement));
			GC.KeepAlive(this);
		}

        /// <summary>
        /// Defaults pushState to true; SaveChanges(false) must be called explicitly to pass false.
        /// </summary>
        public void SaveChanges()
        {
            SaveChanges(true);
        }

        public unsafe void SaveChanges(bool pushState)
        {
            Error.ThrowIfError(Module1.jfw((CPdfPageLayoutRoot*) PdfLayoutElement, pushState));
			GC.KeepAlive(this);
		}
    }
}
