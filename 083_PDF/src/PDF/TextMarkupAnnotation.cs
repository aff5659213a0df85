using System;
using System.Runtime.CompilerServices;

namespace PDF
{
    /// <summary>
    /// Markup annotation that can hold quadrilaterals over text.
    /// </summary>
    public class TextMarkupAnnotation : MarkupAnnotation
    {
        public unsafe TextMarkupAnnotation(Document document, CPdfAnnotation* annotation)
            : base(document, annotation)
        {
        }

        public unsafe bool ContainsQuadrilaterals
        {
            get {
                var result = (bool) Module1.ith((CPdfTextMarkupAnnotation*) m_pAnnotation);
				GC.KeepAlive(this);
				return result;
            }
        }

        /// <summary>
        /// The native clear result is not checked, so this never throws on an engine error.
        /// </summary>
        public unsafe void ClearQuadrilaterals()
        {
            Module1.itf((CPdfTextMarkupAnnotation*) m_pAnnotation);
			GC.KeepAlive(this);
		}
    }
}
