/*
 * Wraps a native rich text style held in a 256-byte block that each constructor allocates with
 * Module1.@new and constructs in place, and that Release destroys and frees. The properties
 * forward to paired Module1 getters and setters, passing a unit along with each length: points,
 * percent or normal. Most setters pass the native result to Error.ThrowIfError, so a reported
 * error becomes an exception. FontStyle and TextAlign are the enums those properties expose, and
 * equality compares the native pointers, not the style values.
 */
using System;

namespace PDF
{
    /// <summary>
    /// Specifies font style.
    /// </summary>
    public enum FontStyle
    {
        /// <summary>
        /// Normal is 0, but only Italic carries meaning: the FontStyle property stores it as the
        /// native italic flag.
        /// </summary>
        Normal = 0,
        Italic
    };

    /// <summary>
    /// Specifies text alignment.
    /// </summary>
    public enum TextAlign
    {
        /// <summary>
        /// Numbering starts at 1 because the TextAlign property casts these values directly to and
        /// from the native alignment type: Left 1, Right 2, Center 3, Justified 4, JustifiedAll 5.
        /// </summary>
        Left = 1,
        Right,
        Center,
        Justified,
        JustifiedAll
    };

    /// <summary>
    /// Wraps CPdfRichTextStyle.
    /// </summary>
    public class RichTextStyle : IDisposable
    {
        /// <summary>
        /// Sets font size in points.
        /// </summary>
        public unsafe double FontSize
        {
            get
            {
                // The size is read in points, the same unit the setter writes, so a value set
                // reads back in the same scale.
                double result = Module1.RichTextStyleGetFontSize(m_pStyle, CPdfRichTextStyle.Unit.Points);
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                Error.ThrowIfError(Module1.RichTextStyleSetFontSize(m_pStyle, value, CPdfRichTextStyle.Unit.Points));
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Sets font style.
        /// </summary>
        public unsafe FontStyle FontStyle
        {
            get
            {
                // The native italic flag maps to Italic when set and to Normal otherwise.
                var result = Module1.RichTextStyleGetItalic(m_pStyle) ? FontStyle.Italic : FontStyle.Normal;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // Only Italic sets the flag; Normal or any other value cast to FontStyle clears
                // it. This setter does not pass a native result to Error.ThrowIfError.
                if (value == FontStyle.Italic)
                    Module1.RichTextStyleSetItalic(m_pStyle, true);
                else
                    Module1.RichTextStyleSetItalic(m_pStyle, false);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Font weight, 100 (thin) to 900 (black); 400 is normal, 700 bold.
        /// </summary>
        public unsafe int FontWeight
        {
            get
            {
                // The weight passes through unchanged in both directions; the setter throws only
                // if the native call reports an error.
                int result = Module1.RichTextStyleGetFontWeight(m_pStyle);
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                Error.ThrowIfError(Module1.RichTextStyleSetFontWeight(m_pStyle, value));
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Sets font stretch.
        /// </summary>
        public unsafe double FontStretch
        {
            set
            {
                // Write-only, like the other setters from here on except TextAlign, FontFamily and
                // Color; stretch is passed in percent.
                Error.ThrowIfError(Module1.RichTextStyleSetFontStretch(m_pStyle, value, CPdfRichTextStyle.Unit.Percent));
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Sets XFA horizontal scale attribute.
        /// </summary>
        public unsafe double XfaFontHorizontalScale
        {
            set
            {
                Error.ThrowIfError(Module1.RichTextStyleSetXfaHorizontalScale(m_pStyle, value, CPdfRichTextStyle.Unit.Percent));
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Sets text alignment.
        /// </summary>
        public unsafe TextAlign TextAlign
        {
            get
            {
                // A native value outside 1 to 5 still casts, giving a TextAlign value with no
                // name.
                var result = (TextAlign)Module1.RichTextStyleGetTextAlign(m_pStyle);
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                Error.ThrowIfError(Module1.RichTextStyleSetTextAlign(m_pStyle, (CPdfRichTextStyle.TAlign)value));
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The font family, by its name.
        /// </summary>
        public unsafe string FontFamily
        {
            get
            {
                // The native call returns a pointer to characters; a null pointer becomes a null
                // string, otherwise new string copies up to the terminator.
                char* name = Module1.RichTextStyleGetFontFamily(m_pStyle);
                GC.KeepAlive(this);
                return name != null ? new string(name) : null;
            }
            set
            {
                // fixed pins the string for the call and gives a pointer to its null-terminated
                // characters; a null value gives a null pointer.
                fixed (char* name = value)
                    Error.ThrowIfError(Module1.RichTextStyleSetFontFamily(m_pStyle, name));
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The text colour.
        /// </summary>
        public unsafe Rgb Color
        {
            get
            {
                // The native colour arrives packed as one integer, the same layout the setter
                // builds.
                var result = new Rgb(Module1.RichTextStyleGetColor(m_pStyle));
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // Packs the colour as 0xRRGGBB: R goes to bits 16 to 23, G to 8 to 15, B to 0 to
                // 7. For R=255, G=128, B=0: (255<<8 | 128) = 65408, shifted by 8 gives 16744448,
                // which is 0xFF8000.
                Error.ThrowIfError(Module1.RichTextStyleSetColor(m_pStyle, ((uint)value.R << 8 | value.G) << 8 | value.B));
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Sets letter spacing.
        /// </summary>
        public unsafe double LetterSpacing
        {
            set
            {
                Error.ThrowIfError(Module1.RichTextStyleSetLetterSpacing(m_pStyle, value, CPdfRichTextStyle.Unit.Points));
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Sets vertical align.
        /// </summary>
        public unsafe double VerticalAlign
        {
            set
            {
                Error.ThrowIfError(Module1.RichTextStyleSetVerticalAlign(m_pStyle, value, CPdfRichTextStyle.Unit.Points));
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Sets line height.
        /// </summary>
        public unsafe double LineHeight
        {
            set
            {
                // Line height is passed with the Normal unit, unlike the margins and spacing,
                // which use points.
                Error.ThrowIfError(Module1.RichTextStyleSetLineHeight(m_pStyle, value, CPdfRichTextStyle.Unit.Normal));
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Sets bottom margin.
        /// </summary>
        public unsafe double MarginBottom
        {
            set
            {
                Error.ThrowIfError(Module1.RichTextStyleSetMarginBottom(m_pStyle, value, CPdfRichTextStyle.Unit.Points));
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Sets top margin.
        /// </summary>
        public unsafe double MarginTop
        {
            set
            {
                Error.ThrowIfError(Module1.RichTextStyleSetMarginTop(m_pStyle, value, CPdfRichTextStyle.Unit.Points));
                GC.KeepAlive(this);
            }
        }
    
        /// <summary>
        /// Sets left margin.
        /// </summary>
        public unsafe double MarginLeft
        {
            set
            {
                Error.ThrowIfError(Module1.RichTextStyleSetMarginLeft(m_pStyle, value, CPdfRichTextStyle.Unit.Points));
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Sets right margin.
        /// </summary>
        public unsafe double MarginRight
        {
            set
            {
                Error.ThrowIfError(Module1.RichTextStyleSetMarginRight(m_pStyle, value, CPdfRichTextStyle.Unit.Points));
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        [CLSCompliant(false)]
        public unsafe RichTextStyle( CPdfRichTextStyle* style )
        {
            // The 256-byte size must match the size Release passes to Module1.delete.
            CPdfRichTextStyle* tmpVar = (CPdfRichTextStyle*)Module1.@new(256ul);
            // throwVar stays true only if RichTextStyleConstruct throws; the finally block then
            // frees the raw block.
            bool throwVar = true;
            try
            {
                if (tmpVar != null)
                {
                    m_pStyle = Module1.RichTextStyleConstruct(tmpVar);
                    throwVar = false;
                }
                else
                    m_pStyle = null;
                // When allocation returned null, m_pStyle is null and the copy below receives a
                // null target.
                throwVar = false;
            }
            finally
            {
                if (throwVar)
                {
                    Module1.delete(tmpVar, 256ul);
                }
            }
            // Copies the given native style into the new block, so this wrapper owns its own copy
            // rather than the caller's pointer.
            Error.ThrowIfError(Module1.RichTextStyleCopy(m_pStyle, style, false));
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="style">Style to copy.</param>
        public unsafe RichTextStyle( RichTextStyle? style )
        {
            CPdfRichTextStyle* tmpVar = (CPdfRichTextStyle*)Module1.@new(256ul);
            bool throwVar = true;
            try
            {
                if (tmpVar != null)
                {
                    m_pStyle = Module1.RichTextStyleConstruct(tmpVar);
                    throwVar = false;
                }
                else
                    m_pStyle = null;
                throwVar = false;
            }
            finally
            {
                if (throwVar)
                {
                    Module1.delete(tmpVar, 256ul);
                }
            }
            // A null style leaves the default-constructed style in place.
            if (style != null)
            {
                Error.ThrowIfError(Module1.RichTextStyleCopy(m_pStyle, style.m_pStyle, false));
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        [CLSCompliant(false)]
        public unsafe RichTextStyle()
        {
            // Same allocation and cleanup as the other constructors, with no copy step afterwards.
            CPdfRichTextStyle* tmpVar = (CPdfRichTextStyle*)Module1.@new(256ul);
            bool throwVar = true;
            try
            {
                if (tmpVar != null)
                {
                    m_pStyle = Module1.RichTextStyleConstruct(tmpVar);
                    throwVar = false;
                }
                else
                    m_pStyle = null;
                throwVar = false;
            }
            finally
            {
                if (throwVar)
                {
                    Module1.delete(tmpVar, 256ul);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Copies undefined attributes from the base style.
        /// </summary>
        /// <param name="baseStyle">Base style.</param>
        public unsafe void MergeWith( RichTextStyle? baseStyle )
        {
            // A null base leaves this style unchanged. Otherwise attributes undefined here are
            // taken from baseStyle.
            if (baseStyle != null)
            {
                Error.ThrowIfError(Module1.RichTextStyleMerge(m_pStyle, baseStyle.m_pStyle));
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Releases SDK object.
        /// </summary>
        private unsafe void Release()
        {
            // Destroy runs before the block is freed, and the field is nulled afterwards, so a
            // second Release or Dispose skips both calls.
            CPdfRichTextStyle* tmpPtr = m_pStyle;
            if (tmpPtr != null)
            {
                Module1.RichTextStyleDestroy(tmpPtr);
                Module1.delete(tmpPtr, 256ul);
            }
            m_pStyle = null;
        }

        /// <summary>
        /// Dispose this object and its unmanaged resources.
        /// </summary>
        /// <param name="disposing">Determines whether to dispose it (when called from IDispose) or to call superclass Dispose().</param>
        protected virtual void Dispose(bool disposing)
        {
            // Both Dispose paths end in Release; the disposing flag does not change what is freed.
            Release();
        }

        /// <summary>
        /// Dispose this object and its unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        public override unsafe bool Equals(object? other)
        {
            // The runtime types must match exactly, so an instance of a derived type never equals
            // a plain RichTextStyle.
            if (other == null || (other.GetType() != GetType()))
            {
                GC.KeepAlive(this);
                return false;
            }
            // Equal only when both wrappers hold the same native block. A copy made by the copy
            // constructor has its own block, so it is never equal to its source even with
            // identical attributes. Two disposed styles both hold null and compare equal.
            return m_pStyle == ((RichTextStyle)other).m_pStyle;
        }

        public static bool operator ==(RichTextStyle? l, RichTextStyle? r)
        {
            // The cast to object compares references, so this check does not call the == operator
            // again.
            if ((object?)l == null)
            {
                return (object?)r == null;
            }
            return l.Equals(r);
        }

        public static bool operator !=(RichTextStyle? l, RichTextStyle? r)
        {
            // Defined through == so both operators keep the same null handling.
            return !(l == r);
        }

        /// <summary>
        /// Returns a pointer to the wrapped CPdfRichTextStyle instance.
        /// </summary>
        [CLSCompliant(false)]
        internal unsafe CPdfRichTextStyle* PdfStyle()
        {
            // The raw pointer is valid only until Release; after Dispose it is null.
            return m_pStyle;
        }

        /// <summary>
        /// Pointer to CPdfRichTextStyle.
        /// </summary>
        private unsafe CPdfRichTextStyle* m_pStyle;
    }
}
