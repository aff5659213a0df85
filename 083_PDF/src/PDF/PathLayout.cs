/*
 * Block layout element for a vector path. Reset and CloseSubpath edit the native path, and the
 * SetPaintingOptions overloads fill in defaults before a single native call sets how the path is
 * painted. Every result code goes to Error.ThrowIfError.
 */
using System;

namespace PDF
{
    public class PathLayout : BlockLayoutElement
    {
        internal unsafe PathLayout(CPdfPathLayout* layout)
            : base((CPdfLayoutBlock*)layout)
        {
        }

        internal unsafe CPdfPathLayout* PdfPathLayout
        {
            get { return (CPdfPathLayout*) PdfLayoutElement; }
        }

        public unsafe void Reset()
        {
            Error.ThrowIfError(Module1.jet((CPdfPathLayout*) PdfLayoutElement));
			GC.KeepAlive(this);
		}

        public unsafe void CloseSubpath()
        {
            Error.ThrowIfError(Module1.jep((CPdfPathLayout*) PdfLayoutElement));
			GC.KeepAlive(this);
		}

        /// <summary>
        /// Defaults to NonzeroWinding, with closeBeforePainting and clip both false.
        /// </summary>
        public void SetPaintingOptions(bool stroke, bool fill)
        {
            SetPaintingOptions(stroke, fill, PathFillingRule.NonzeroWinding, false, false);
        }

        public void SetPaintingOptions(bool stroke, bool fill, PathFillingRule fillRule)
        {
            SetPaintingOptions(stroke, fill, fillRule, false, false);
        }

        public void SetPaintingOptions(bool stroke, bool fill, PathFillingRule fillRule, bool closeBeforePainting)
        {
            SetPaintingOptions(stroke, fill, fillRule, closeBeforePainting, false);
        }

        /// <summary>
        /// The managed PathFillingRule is cast by value to the native filling-rule enum, so the two
        /// must keep matching numeric values.
        /// </summary>
        public unsafe void SetPaintingOptions(bool stroke, bool fill, PathFillingRule fillRule, bool closeBeforePainting, bool clip)
        {
            Error.ThrowIfError(Module1.jeo((CPdfPathLayout*) PdfLayoutElement, stroke, fill, (CPdfGraphics.TPathFillingRule) fillRule, closeBeforePainting, clip));
			GC.KeepAlive(this);
		}
    }
}
