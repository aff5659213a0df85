/*
 * Open polyline annotation that adds the two line endings to the vertex-editing base. Each getter
 * casts the native ending to LineEnding, and each setter casts back to TLineEnding and sends the
 * result code to Error.ThrowIfError.
 */
using System;
using System.Runtime.CompilerServices;

namespace PDF
{
    using TLineEnding = CPdfAnnotation.TLineEnding;

    public class PolylineAnnotation : BasePolylineAnnotation
    {
        public unsafe PolylineAnnotation(Document document, CPdfAnnotation* annotation)
            : base(document, annotation)
        {
        }

        unsafe private CPdfPolyLineAnnotation* Annotation
        {
            get { return (CPdfPolyLineAnnotation*) m_pAnnotation; }
        }

        public unsafe LineEnding LineEnding1
        {
            get {
				var result = (LineEnding)Module1.PolylineAnnotationGetLineEnding1((CPdfPolyLineAnnotation*) m_pAnnotation);
				GC.KeepAlive(this);
				return result;
			}
            set {
				// Reading and writing use differently named native calls, but the managed and
				// native enums are converted by plain casts, so their values must match.
				Error.ThrowIfError(Module1.iup((CPdfPolyLineAnnotation*) m_pAnnotation, (CPdfAnnotation.TLineEnding) value));
				GC.KeepAlive(this);
			}
        }

        public unsafe LineEnding LineEnding2
        {
            get {
				var result = (LineEnding)Module1.PolylineAnnotationGetLineEnding2((CPdfPolyLineAnnotation*) m_pAnnotation);
				GC.KeepAlive(this);
				return result;
			}
            set {
				Error.ThrowIfError(Module1.iuo((CPdfPolyLineAnnotation*) m_pAnnotation, (CPdfAnnotation.TLineEnding) value));
				GC.KeepAlive(this);
			}
        }
    }
}
