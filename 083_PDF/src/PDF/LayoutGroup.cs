/*
 * Wraps a native layout group whose pointer is kept by the base element class, casting it back to
 * the group type and removing a child through a native call whose result is checked by
 * Error.ThrowIfError.
 */
using System;

namespace PDF
{
    public class LayoutGroup : LayoutElement
    {
        // based on CPdfLayoutElement*
        internal unsafe LayoutGroup(CPdfLayoutGroup* layoutGroup)
              : base((CPdfLayoutElement*)layoutGroup)
        { }

        // return pointer to unmanaged object
        internal unsafe CPdfLayoutGroup* PdfLayoutGroup
        {
            get
            {
                return (CPdfLayoutGroup*)PdfLayoutElement;
            }
        }

        public unsafe void Remove(LayoutElement child)
        {
            if (child == null)
                throw new NullReferenceException();

            // Both raw unmanaged pointers are passed.
            Error.ThrowIfError(Module1.iao(PdfLayoutGroup,child.PdfLayoutElement));
            // Keeps this wrapper reachable until the native call returns, since only its raw
            // pointer was passed.
            GC.KeepAlive(this);
        }
    }
}
