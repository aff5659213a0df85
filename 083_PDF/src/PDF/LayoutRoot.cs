/*
 * Root of a layout tree. It reorders, clips and styles child elements by passing its own native
 * root pointer together with the child's native element pointer to native calls. Native result
 * codes go through Error.ThrowIfError, except in the CanBringForward and CanSendBackward queries,
 * which cast the native result to bool.
 */
using System;

namespace PDF
{
    public partial class LayoutRoot : BlockLayoutElement
    {
        internal unsafe LayoutRoot(CPdfLayoutRoot* layout)
            : base((CPdfLayoutBlock*)layout)
        {
        }

        internal unsafe CPdfLayoutRoot* PdfLayoutRoot
        {
            get { return (CPdfLayoutRoot*) PdfLayoutElement; }
        }

        /// <summary>
        /// Checks run in order. A null element goes to Error.ThrowIfError with -996, and a null
        /// native pointer on either this root or the element goes with -999, before the native
        /// removal runs.
        /// </summary>
        public unsafe void RemoveClip(LayoutElement element)
        {
            if (element == null)
            {
                Error.ThrowIfError(-996);
            }
            if ((PdfLayoutElement == null) || (element.PdfLayoutElement == null))
            {
                Error.ThrowIfError(-999);
            }

            Error.ThrowIfError(Module1.jgo((CPdfLayoutRoot*) PdfLayoutElement, (CPdfLayoutElement*) element.PdfLayoutElement));
			GC.KeepAlive(this);
		}

        /// <summary>
        /// Applies the alpha with no child block, so the native call receives a null child pointer.
        /// </summary>
        public void SetFillApha(double alpha)
        {
            SetFillApha(alpha, null);
        }

        /// <summary>
        /// A non-null child is narrowed to its native block pointer; with a null child the native
        /// call gets a null pointer. SetStrokeApha, SetStrokeColor and SetFillColor follow the same
        /// child convention.
        /// </summary>
        public unsafe void SetFillApha(double alpha, BlockLayoutElement child)
        {
            CPdfLayoutBlock* tchild = null;
            if (child != null)
            {
                tchild = (CPdfLayoutBlock*) child.PdfLayoutElement;
            }
            Error.ThrowIfError(Module1.jgn((CPdfLayoutRoot*) PdfLayoutElement, alpha, tchild));
        }

        public void SetStrokeApha(double alpha)
        {
            SetStrokeApha(alpha, null);
        }

        public unsafe void SetStrokeApha(double alpha, BlockLayoutElement child)
        {
            CPdfLayoutBlock* tchild = null;
            if (child != null)
            {
                tchild = (CPdfLayoutBlock*) child.PdfLayoutElement;
            }
            Error.ThrowIfError(Module1.jgm((CPdfLayoutRoot*) PdfLayoutElement, alpha, tchild));
        }

        public void SetStrokeColor(Rgb color)
        {
            SetStrokeColor(color, null);
        }

        public unsafe void SetStrokeColor(Rgb color, BlockLayoutElement child)
        {
            CPdfLayoutBlock* tchild = null;
            if (child != null)
            {
                tchild = (CPdfLayoutBlock*) child.PdfLayoutElement;
            }
            Error.ThrowIfError(Module1.jgl((CPdfLayoutRoot*) PdfLayoutElement, color, tchild));
        }

        public void SetFillColor(Rgb color)
        {
            SetFillColor(color, null);
        }

        public unsafe void SetFillColor(Rgb color, BlockLayoutElement child)
        {
            CPdfLayoutBlock* tchild = null;
            if (child != null)
            {
                tchild = (CPdfLayoutBlock*) child.PdfLayoutElement;
            }
            Error.ThrowIfError(Module1.jgk((CPdfLayoutRoot*) PdfLayoutElement, color, tchild));
        }

        /// <summary>
        /// element must not be null, because its native pointer is read without a check; a null
        /// element raises NullReferenceException here and in the other ordering methods below.
        /// </summary>
        public unsafe bool CanBringForward(LayoutElement element)
        {
            var result = (bool) Module1.jgh((CPdfLayoutRoot*) PdfLayoutElement, (CPdfLayoutElement*) element.PdfLayoutElement);
			GC.KeepAlive(this);
			return result;
        }

        public unsafe bool CanSendBackward(LayoutElement element)
        {
            var result = (bool) Module1.jgg((CPdfLayoutRoot*) PdfLayoutElement, (CPdfLayoutElement*) element.PdfLayoutElement);
			GC.KeepAlive(this);
			return result;
        }

        /// <summary>
        /// BringToFront, SendToBack, BringForward and SendBackward differ only in the native call
        /// they forward to; each hands its result code to Error.ThrowIfError.
        /// </summary>
        public unsafe void BringToFront(LayoutElement element)
        {
            Error.ThrowIfError(Module1.jgf((CPdfLayoutRoot*) PdfLayoutElement, (CPdfLayoutElement*) element.PdfLayoutElement));
			GC.KeepAlive(this);
		}

        public unsafe void SendToBack(LayoutElement element)
        {
            Error.ThrowIfError(Module1.jge((CPdfLayoutRoot*) PdfLayoutElement, (CPdfLayoutElement*) element.PdfLayoutElement));
			GC.KeepAlive(this);
		}

        public unsafe void BringForward(LayoutElement element)
        {
            Error.ThrowIfError(Module1.jgd((CPdfLayoutRoot*) PdfLayoutElement, (CPdfLayoutElement*) element.PdfLayoutElement));
			GC.KeepAlive(this);
		}

        public unsafe void SendBackward(LayoutElement element)
        {
            Error.ThrowIfError(Module1.jgc((CPdfLayoutRoot*) PdfLayoutElement, (CPdfLayoutElement*) element.PdfLayoutElement));
			GC.KeepAlive(this);
		}

        /// <summary>
        /// Passing null sends a null pointer to the native call. Being virtual, it lets derived
        /// roots add their own handling around the native call.
        /// </summary>
        public virtual unsafe void SetForegroundElement(LayoutElement editedElement)
        {
            CPdfLayoutElement* pEdited = null;
            if (editedElement != null)
            {
                pEdited = editedElement.PdfLayoutElement;
            }
            Error.ThrowIfError(Module1.jgb((CPdfLayoutRoot*) PdfLayoutElement, pEdited));
			GC.KeepAlive(this);
		}
    }
}
