/*
 * Markup annotation that exposes the file specification attached to it. Reads wrap the native
 * specification in a managed object, and writes hand the native pointer of the given specification
 * to the annotation.
 */
using System;
using System.Runtime.CompilerServices;

namespace PDF
{
    public partial class FileAttachmentAnnotation : MarkupAnnotation
    {
        public unsafe FileAttachmentAnnotation(Document document, CPdfAnnotation* annotation)
            : base(document, annotation)
        {
        }

        public FileSpecification FileSpecification
        {
            get {
				unsafe {
					CPdfFileSpecification* fileSpecification = Module1.FileAttachmentAnnotationGetFileSpecification((CPdfFileAttachmentAnnotation*) m_pAnnotation);
					// A null native pointer yields null; otherwise the wrapper is built against
					// the owning document's native handle.
					var result = fileSpecification != null ? FileSpecification.Create(m_document.PdfDocument(), fileSpecification) : null;
					GC.KeepAlive(this);
					return result;
				}
			}
            set {
				unsafe {
					var pfa = (CPdfFileAttachmentAnnotation*) m_pAnnotation;
					// Assigning null passes a null pointer to the same native setter used for a
					// real specification.
					if (value != null) {
						Module1.iqv(pfa, value.PdfFileSpecification());
					} else {
						Module1.iqv(pfa, null);
					}
				}
				GC.KeepAlive(this);
			}
        }
    }
}
