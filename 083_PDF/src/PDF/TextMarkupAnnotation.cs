/*
 * Markup annotation covering regions of page text. It adds quadrilaterals by their corners,
 * reports whether any exist and clears them, all through native calls on the reinterpreted
 * pointer.
 */
using System;
using System.Runtime.CompilerServices;

namespace PDF
{
    public class TextMarkupAnnotation : MarkupAnnotation
    {
        public unsafe TextMarkupAnnotation(Document document, CPdfAnnotation* annotation)
            : base(document, annotation)
        {
        }

        /// <summary>
        /// Adds a quadrilateral that the annotation covers, given by its four corners.
        /// </summary>
        public unsafe void AddQuadrilateral(double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4)
        {
            Error.ThrowIfError(Module1.TextMarkupAnnotationAddQuadrilateral((CPdfTextMarkupAnnotation*) m_pAnnotation, x1, y1, x2, y2, x3, y3, x4, y4));
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Cast to bool from the native result on each read.
        /// </summary>
        public unsafe bool ContainsQuadrilaterals
        {
            get {
                var result = (bool) Module1.ith((CPdfTextMarkupAnnotation*) m_pAnnotation);
				GC.KeepAlive(this);
				return result;
            }
        }

        /// <summary>
        /// Clears the quadrilaterals through a native call; no result code is checked here.
        /// </summary>
        public unsafe void ClearQuadrilaterals()
        {
            Module1.itf((CPdfTextMarkupAnnotation*) m_pAnnotation);
			GC.KeepAlive(this);
		}
    }
}
