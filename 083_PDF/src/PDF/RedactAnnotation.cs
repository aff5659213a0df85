/*
 * Redaction annotation built on the text-markup base. It sets or clears interior and highlight
 * colours, and reads and writes justification and the repeat flag, through native calls on the
 * reinterpreted redact pointer. Only the highlight-colour setter and the justification setter send
 * a result code to Error.ThrowIfError.
 */
using System;
using System.Runtime.CompilerServices;

namespace PDF
{
    public partial class RedactAnnotation : TextMarkupAnnotation
    {
        public unsafe RedactAnnotation(Document document, CPdfAnnotation* annotation)
            : base(document, annotation)
        {
        }

        /// <summary>
        /// Channels are bytes, so each component ranges from 0 to 255.
        /// </summary>
        public unsafe void SetInteriorColor(byte r, byte g, byte b)
        {
            Module1.ivc((CPdfRedactAnnotation*) m_pAnnotation, r, g, b);
			GC.KeepAlive(this);
		}

        public unsafe void ClearInteriorColor()
        {
            Module1.ivb((CPdfRedactAnnotation*) m_pAnnotation);
			GC.KeepAlive(this);
		}

        public unsafe void SetHighlightColor(byte r, byte g, byte b)
        {
            Error.ThrowIfError(Module1.iuz((CPdfRedactAnnotation*) m_pAnnotation, r, g, b));
			GC.KeepAlive(this);
		}

        public unsafe void ClearHighlightColor()
        {
            Module1.iuy((CPdfRedactAnnotation*) m_pAnnotation);
			GC.KeepAlive(this);
		}

        public unsafe AnnotationJustification Justification
        {
            get {
                var result = (AnnotationJustification) Module1.iqg((CPdfRedactAnnotation*) m_pAnnotation);
				GC.KeepAlive(this);
				return result;
            }
            set {
				// AnnotationJustification is cast by value to the native TJustification enum.
				Error.ThrowIfError(Module1.iqf((CPdfRedactAnnotation*) m_pAnnotation, (CPdfAnnotation.TJustification) value));
				GC.KeepAlive(this);
			}
        }

        public unsafe bool Repeat
        {
            get {
                var result = (bool) Module1.iux((CPdfRedactAnnotation*) m_pAnnotation);
				GC.KeepAlive(this);
				return result;
            }
            set {
                Module1.iuw((CPdfRedactAnnotation*) m_pAnnotation, value);
				GC.KeepAlive(this);
			}
        }

        /// <summary>
        /// value must not be null, because its native style pointer is read without a check.
        /// </summary>
        public unsafe void SetDefaultStyle(RichTextStyle value)
        {
            Module1.iqh((CPdfRedactAnnotation*) m_pAnnotation, value.PdfStyle());
			GC.KeepAlive(this);
		}
    }
}
