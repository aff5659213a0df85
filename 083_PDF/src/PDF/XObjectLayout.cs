/*
 * Block layout element for an XObject. Each read of Name copies the native null-terminated
 * characters into a new managed string.
 */
using System;

namespace PDF
{
    public class XObjectLayout : BlockLayoutElement
    {
        internal unsafe XObjectLayout(CPdfXObjectLayout* layout)
            : base((CPdfLayoutBlock*)layout)
        {
        }

        public unsafe string Name
        {
            get {
                string result = new string(Module1.jfp((CPdfXObjectLayout*) PdfLayoutElement));
				GC.KeepAlive(this);
				return result;
            }
        }
    }
}
