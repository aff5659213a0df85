/*
 * Dimension annotation for a straight line. It exposes the two line endings, the leader-line
 * measurements and the caption settings as properties. Each getter reads a value through its own
 * native call and casts it to the managed type, and each setter passes the value to a separate
 * native call whose result code goes to Error.ThrowIfError. Every access ends with
 * GC.KeepAlive(this), so the wrapper outlives the native call.
 */
using System;
using System.Runtime.CompilerServices;

namespace PDF
{
    using TLineEnding = CPdfAnnotation.TLineEnding;

    public partial class LineAnnotation : DimensionAnnotation
    {
        public unsafe LineAnnotation(Document document, CPdfAnnotation* annotation)
            : base(document, annotation)
        {
        }

        /// <summary>
        /// The managed LineEnding and the native TLineEnding are converted by plain enum casts in
        /// both directions, so the two enums must keep the same numeric values; a value with no
        /// native counterpart passes through unchanged.
        /// </summary>
        public unsafe LineEnding LineEnding1
        {
            get {
                var result = (LineEnding) Module1.ivv((CPdfLineAnnotation*) m_pAnnotation);
				GC.KeepAlive(this);
				return result;
            }
            set {
                Error.ThrowIfError(Module1.ivu((CPdfLineAnnotation*) m_pAnnotation, (CPdfAnnotation.TLineEnding) value));
				GC.KeepAlive(this);
			}
        }

        /// <summary>
        /// Same pattern as LineEnding1 for the other end of the line, through its own getter and
        /// setter calls.
        /// </summary>
        public unsafe LineEnding LineEnding2
        {
            get {
                var result = (LineEnding) Module1.ivt((CPdfLineAnnotation*) m_pAnnotation);
				GC.KeepAlive(this);
				return result;
            }
            set {
				Error.ThrowIfError(Module1.ivs((CPdfLineAnnotation*) m_pAnnotation, (CPdfAnnotation.TLineEnding) value));
				GC.KeepAlive(this);
			}
        }

        /// <summary>
        /// The three leader-line properties move raw doubles between managed and native code
        /// without any range check here; any validation happens in the native setter.
        /// </summary>
        public unsafe double LeaderLinesLength
        {
            get {
                var result = (double) Module1.ivr((CPdfLineAnnotation*) m_pAnnotation);
				GC.KeepAlive(this);
				return result;
            }
            set {
				Error.ThrowIfError(Module1.ivq((CPdfLineAnnotation*) m_pAnnotation, value));
				GC.KeepAlive(this);
			}
        }

        public unsafe double LeaderLinesOffset
        {
            get {
                var result = (double) Module1.ivp((CPdfLineAnnotation*) m_pAnnotation);
				GC.KeepAlive(this);
				return result;
            }
            set {
				Error.ThrowIfError(Module1.ivo((CPdfLineAnnotation*) m_pAnnotation, value));
				GC.KeepAlive(this);
			}
        }

        public unsafe double LeaderLinesExtension
        {
            get {
                var result = (double) Module1.ivn((CPdfLineAnnotation*) m_pAnnotation);
				GC.KeepAlive(this);
				return result;
            }
            set {
				Error.ThrowIfError(Module1.ivm((CPdfLineAnnotation*) m_pAnnotation, value));
				GC.KeepAlive(this);
			}
        }

        /// <summary>
        /// The native flag is cast to bool on read, and the bool is passed directly on write.
        /// </summary>
        public unsafe bool ShowCaption
        {
            get {
                var result = (bool) Module1.ivl((CPdfLineAnnotation*) m_pAnnotation);
				GC.KeepAlive(this);
				return result;
            }
            set {
				Error.ThrowIfError(Module1.ivk((CPdfLineAnnotation*) m_pAnnotation, value));
				GC.KeepAlive(this);
			}
        }

        /// <summary>
        /// As with the line endings, LineCaptionPosition and the native CaptionPosition enum must
        /// keep matching numeric values, because the conversion is a plain cast.
        /// </summary>
        public unsafe LineCaptionPosition CaptionPosition
        {
            get {
                var result = (LineCaptionPosition) Module1.ivj((CPdfLineAnnotation*) m_pAnnotation);
				GC.KeepAlive(this);
				return result;
            }
            set {
				Error.ThrowIfError(Module1.ivi((CPdfLineAnnotation*) m_pAnnotation, (CPdfLineAnnotation.CaptionPosition) value));
				GC.KeepAlive(this);
			}
        }

        /// <summary>
        /// The horizontal and vertical caption offsets are independent doubles, each with its own
        /// native getter and setter.
        /// </summary>
        public unsafe double HorizontalCaptionOffset
        {
            get {
                var result = (double) Module1.ivh((CPdfLineAnnotation*) m_pAnnotation);
				GC.KeepAlive(this);
				return result;
            }
            set {
				Error.ThrowIfError(Module1.ivg((CPdfLineAnnotation*) m_pAnnotation, value));
				GC.KeepAlive(this);
			}
        }

        public unsafe double VerticalCaptionOffset
        {
            get {
                var result = (double) Module1.ivf((CPdfLineAnnotation*) m_pAnnotation);
				GC.KeepAlive(this);
				return result;
            }
            set {
				Error.ThrowIfError(Module1.ive((CPdfLineAnnotation*) m_pAnnotation, value));
				GC.KeepAlive(this);
			}
        }
    }
}
