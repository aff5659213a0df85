/*
 * Shared base for polygon and polyline annotations. It reinterprets the stored native annotation
 * pointer as a polyline annotation and forwards the vertex-commit and finish steps to native
 * calls.
 */
using System;
using System.Runtime.CompilerServices;

namespace PDF
{
    public abstract partial class BasePolylineAnnotation : DimensionAnnotation
    {
        protected unsafe BasePolylineAnnotation(Document document, CPdfAnnotation* annotation)
            : base(document, annotation)
        {
        }

        public unsafe void CommitNextVertex()
        {
            Error.ThrowIfError(Module1.ius((CPdfBasePolyLineAnnotation*) m_pAnnotation));
			// Keeps this wrapper reachable until the native call has returned, so it cannot be
			// collected while its pointer is in use.
			GC.KeepAlive(this);
		}

        public unsafe void FinishNewAnnotation()
        {
            Module1.iur((CPdfBasePolyLineAnnotation*) m_pAnnotation);
			GC.KeepAlive(this);
		}

        protected unsafe CPdfBasePolyLineAnnotation* GetAnnotation()
        {
            return (CPdfBasePolyLineAnnotation*) m_pAnnotation; 
        }
    }
}
