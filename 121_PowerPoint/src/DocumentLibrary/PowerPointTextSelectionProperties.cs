/*
 * Wraps a native text-selection properties object that both reports and changes character
 * formatting, bullets and numbering, alignment, spacing and indentation for the selected text.
 * Every instance method forwards swigCPtr to a matching native entry point. Enum parameters and
 * results cross the boundary as ints and are cast on each side. Only setFont, setFontColor,
 * setHighlight and setCharacterProperties check for an error left pending by the native call and
 * rethrow it. Static helpers provide font-size bounds, the default size, a default size list and
 * margin offsets without needing an instance.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary
{
    public class PowerPointTextSelectionProperties : IDisposable
    {
        /// <summary>
        /// Zeroed by Dispose; any call made after that passes a null pointer to the native side.
        /// </summary>
        private HandleRef swigCPtr;
        protected bool swigCMemOwn;

        internal PowerPointTextSelectionProperties(IntPtr cPtr, bool cMemoryOwn)
        {
            swigCMemOwn = cMemoryOwn;
            swigCPtr = new HandleRef(this, cPtr);
        }

        /// <summary>
        /// Creates a fresh native object that this wrapper owns and deletes on Dispose.
        /// </summary>
        public PowerPointTextSelectionProperties() : this(PowerPointMidPINVOKE.new_PowerPointTextSelectionProperties(), true)
        {
        }

        /// <summary>
        /// Runs only if Dispose was never called, because Dispose suppresses finalization.
        /// </summary>
        ~PowerPointTextSelectionProperties()
        {
            Dispose();
        }

        internal static HandleRef getCPtr(PowerPointTextSelectionProperties obj)
        {
            return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
        }

        public virtual void Dispose()
        {
            // The owner flag is cleared before the delete and the handle zeroed after it, so
            // repeated or concurrent Dispose calls delete the native object at most once.
            lock (this)
            {
                if (swigCPtr.Handle != IntPtr.Zero)
                {
                    if (swigCMemOwn)
                    {
                        swigCMemOwn = false;
                        PowerPointMidPINVOKE.delete_PowerPointTextSelectionProperties(swigCPtr);
                    }
                    swigCPtr = new HandleRef(null, IntPtr.Zero);
                }
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// A native failure is recorded rather than thrown across the native boundary. This method
        /// retrieves the recorded exception, if one is pending, and throws it here as a managed
        /// exception.
        /// </summary>
        private static void ThrowPendingException()
        {
            if (PowerPointMidPINVOKE.SWIGPendingException.Pending)
                throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
        }

        #region Font Style

        /// <summary>
        /// Each setter writes to the native selection state, and the matching getter reads back
        /// from the same object.
        /// </summary>
        public void setBold(bool bold)
        {
            PowerPointMidPINVOKE.PowerPointTextSelectionProperties_setBold(swigCPtr, bold);
        }

        public bool isBold()
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_isBold(swigCPtr);
        }

        public void setItalics(bool italics)
        {
            PowerPointMidPINVOKE.PowerPointTextSelectionProperties_setItalics(swigCPtr, italics);
        }

        public bool isItalics()
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_isItalics(swigCPtr);
        }

        public void setUnderline(bool underlined)
        {
            PowerPointMidPINVOKE.PowerPointTextSelectionProperties_setUnderline(swigCPtr, underlined);
        }

        public bool isUnderlined()
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_isUnderlined(swigCPtr);
        }

        public void setStrikethrough(bool strikethrough)
        {
            PowerPointMidPINVOKE.PowerPointTextSelectionProperties_setStrikethrough(swigCPtr, strikethrough);
        }

        public bool getStrikethrough()
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_getStrikethrough(swigCPtr);
        }

        /// <summary>
        /// The baseline is a raw int passed through unchanged.
        /// </summary>
        public void setBaseline(int baseline)
        {
            PowerPointMidPINVOKE.PowerPointTextSelectionProperties_setBaseline(swigCPtr, baseline);
        }

        public int getBaseline()
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_getBaseline(swigCPtr);
        }

        /// <summary>
        /// This class has no setter for subscript or superscript; of the baseline-related state,
        /// only setBaseline writes.
        /// </summary>
        public bool isSubscript()
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_isSubscript(swigCPtr);
        }

        public bool isSuperscript()
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_isSuperscript(swigCPtr);
        }

        public bool multipleBaselines()
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_multipleBaselines(swigCPtr);
        }

        /// <summary>
        /// The string is marshalled to native, and any error recorded during the call is rethrown
        /// after it returns.
        /// </summary>
        public void setFont(string font)
        {
            PowerPointMidPINVOKE.PowerPointTextSelectionProperties_setFont(swigCPtr, font);
            ThrowPendingException();
        }

        public string getFont()
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_getFont(swigCPtr);
        }

        /// <summary>
        /// Only the color's native pointer is passed; the DrawMLColor object itself stays with the
        /// caller.
        /// </summary>
        public void setFontColor(DrawMLColor fontColor)
        {
            PowerPointMidPINVOKE.PowerPointTextSelectionProperties_setFontColor(swigCPtr, DrawMLColor.getCPtr(fontColor));
            ThrowPendingException();
        }

        /// <summary>
        /// The result is wrapped with ownership true, so disposing the returned color deletes that
        /// native color. There is no zero check here, unlike the color getters on shape selections.
        /// </summary>
        public DrawMLColor getFontColor()
        {
            return new DrawMLColor(PowerPointMidPINVOKE.PowerPointTextSelectionProperties_getFontColor(swigCPtr), true);
        }

        /// <summary>
        /// Font size travels as a float here, while the static margin helpers below take an int
        /// size.
        /// </summary>
        public void setFontSize(float fontSize)
        {
            PowerPointMidPINVOKE.PowerPointTextSelectionProperties_setFontSize(swigCPtr, fontSize);
        }

        public float getFontSize()
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_getFontSize(swigCPtr);
        }

        /// <summary>
        /// The language code is an int forwarded unchanged; this class does no mapping.
        /// </summary>
        public void setLanguageCode(int languageCode)
        {
            PowerPointMidPINVOKE.PowerPointTextSelectionProperties_setLanguageCode(swigCPtr, languageCode);
        }

        public int getLanguageCode()
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_getLanguageCode(swigCPtr);
        }

        /// <summary>
        /// The highlight is set from a color pointer and a pending native error is rethrown.
        /// hasHighlight and getHighlightColor read the state back.
        /// </summary>
        public void setHighlight(DrawMLColor highlight)
        {
            PowerPointMidPINVOKE.PowerPointTextSelectionProperties_setHighlight(swigCPtr, DrawMLColor.getCPtr(highlight));
            ThrowPendingException();
        }

        public bool hasHighlight()
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_hasHighlight(swigCPtr);
        }

        /// <summary>
        /// Ownership matches getFontColor: the caller's returned wrapper owns the native color.
        /// </summary>
        public DrawMLColor getHighlightColor()
        {
            return new DrawMLColor(PowerPointMidPINVOKE.PowerPointTextSelectionProperties_getHighlightColor(swigCPtr), true);
        }

        #endregion

        #region Bullets & Numbering

        /// <summary>
        /// Bullet types travel as plain ints with no enum check, while numbering schemes use the
        /// NumberingScheme enum cast to int.
        /// </summary>
        public bool hasBullets()
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_hasBullets(swigCPtr);
        }

        /// <summary>
        /// The shouldSelect* and has* queries are answered by native; this class keeps no state
        /// beyond the handle.
        /// </summary>
        public bool shouldSelectBulletType()
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_shouldSelectBulletType(swigCPtr);
        }

        public void setBulletType(int bulletType)
        {
            PowerPointMidPINVOKE.PowerPointTextSelectionProperties_setBulletType(swigCPtr, bulletType);
        }

        public int getBulletType()
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_getBulletType(swigCPtr);
        }

        /// <summary>
        /// This stores a second bullet code separate from the current one, so the selection's type
        /// and the last user choice can differ.
        /// </summary>
        public void setLastUserSelectedBulletType(int lastUserSelectedBulletType)
        {
            PowerPointMidPINVOKE.PowerPointTextSelectionProperties_setLastUserSelectedBulletType(swigCPtr, lastUserSelectedBulletType);
        }

        public int getLastUserSelectedBulletType()
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_getLastUserSelectedBulletType(swigCPtr);
        }

        public bool hasNumbering()
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_hasNumbering(swigCPtr);
        }

        public bool shouldSelectNumberingScheme()
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_shouldSelectNumberingScheme(swigCPtr);
        }

        public void setNumberingScheme(NumberingScheme numberingScheme)
        {
            // The enum is cast to int for the call; the getters cast back without validation, so
            // an unknown native value becomes an unnamed enum value.
            PowerPointMidPINVOKE.PowerPointTextSelectionProperties_setNumberingScheme(swigCPtr, (int)numberingScheme);
        }

        public NumberingScheme getNumberingScheme()
        {
            return (NumberingScheme)PowerPointMidPINVOKE.PowerPointTextSelectionProperties_getNumberingScheme(swigCPtr);
        }

        public void setLastUserSelectedNumberingScheme(NumberingScheme lastUserSelectedNumberingScheme)
        {
            PowerPointMidPINVOKE.PowerPointTextSelectionProperties_setLastUserSelectedNumberingScheme(swigCPtr, (int)lastUserSelectedNumberingScheme);
        }

        public NumberingScheme getLastUserSelectedNumberingScheme()
        {
            return (NumberingScheme)PowerPointMidPINVOKE.PowerPointTextSelectionProperties_getLastUserSelectedNumberingScheme(swigCPtr);
        }

        #endregion

        #region Text Alignment & Spacing

        /// <summary>
        /// Alignment crosses as an int cast from and to PowerPointTextAlignmentTypes.
        /// </summary>
        public void setAlignmentType(PowerPointTextAlignmentTypes alignmentType)
        {
            PowerPointMidPINVOKE.PowerPointTextSelectionProperties_setAlignmentType(swigCPtr, (int)alignmentType);
        }

        public PowerPointTextAlignmentTypes getAlignmentType()
        {
            return (PowerPointTextAlignmentTypes)PowerPointMidPINVOKE.PowerPointTextSelectionProperties_getAlignmentType(swigCPtr);
        }

        /// <summary>
        /// Amount and spacing type are set in one call, but read back separately through
        /// getLineSpacing and getLineSpacingType.
        /// </summary>
        public void setLineSpacing(float lineSpacing, PowerPointSpacingTypes spacingType)
        {
            PowerPointMidPINVOKE.PowerPointTextSelectionProperties_setLineSpacing(swigCPtr, lineSpacing, (int)spacingType);
        }

        public float getLineSpacing()
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_getLineSpacing(swigCPtr);
        }

        public PowerPointSpacingTypes getLineSpacingType()
        {
            return (PowerPointSpacingTypes)PowerPointMidPINVOKE.PowerPointTextSelectionProperties_getLineSpacingType(swigCPtr);
        }

        public bool isSameLineSpacing()
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_isSameLineSpacing(swigCPtr);
        }

        /// <summary>
        /// Spacing before and after are floats forwarded unchanged. Each has its own isSame* query,
        /// answered by native.
        /// </summary>
        public void setSpacingBefore(float spacingBefore)
        {
            PowerPointMidPINVOKE.PowerPointTextSelectionProperties_setSpacingBefore(swigCPtr, spacingBefore);
        }

        public float getSpacingBefore()
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_getSpacingBefore(swigCPtr);
        }

        public bool isSameSpacingBefore()
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_isSameSpacingBefore(swigCPtr);
        }

        public void setSpacingAfter(float spacingAfter)
        {
            PowerPointMidPINVOKE.PowerPointTextSelectionProperties_setSpacingAfter(swigCPtr, spacingAfter);
        }

        public float getSpacingAfter()
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_getSpacingAfter(swigCPtr);
        }

        public bool isSameSpacingAfter()
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_isSameSpacingAfter(swigCPtr);
        }

        #endregion

        #region Indentation

        /// <summary>
        /// Indentation is a float forwarded unchanged; isSameIndentation is the matching native
        /// query.
        /// </summary>
        public void setIndentation(float indentation)
        {
            PowerPointMidPINVOKE.PowerPointTextSelectionProperties_setIndentation(swigCPtr, indentation);
        }

        public float getIndentation()
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_getIndentation(swigCPtr);
        }

        public bool isSameIndentation()
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_isSameIndentation(swigCPtr);
        }

        /// <summary>
        /// Type and amount are set together. The type is read back through
        /// getSpecialParagraphIndentationType and the amount through
        /// getSpecialParagraphIndentationValue. First-line and hanging amounts can also be read on
        /// their own.
        /// </summary>
        public void setSpecialParagraphIndentation(SpecialIndentationTypes type, float specialIndentation)
        {
            PowerPointMidPINVOKE.PowerPointTextSelectionProperties_setSpecialParagraphIndentation(swigCPtr, (int)type, specialIndentation);
        }

        public SpecialIndentationTypes getSpecialParagraphIndentationType()
        {
            return (SpecialIndentationTypes)PowerPointMidPINVOKE.PowerPointTextSelectionProperties_getSpecialParagraphIndentationType(swigCPtr);
        }

        public float getFirstLineIndentation()
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_getFirstLineIndentation(swigCPtr);
        }

        public float getHangingIndentation()
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_getHangingIndentation(swigCPtr);
        }

        public float getSpecialParagraphIndentationValue()
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_getSpecialParagraphIndentationValue(swigCPtr);
        }

        public bool isSameSpecialParagraphIndentation()
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_isSameSpecialParagraphIndentation(swigCPtr);
        }

        #endregion

        #region Character Properties

        /// <summary>
        /// propID is an int passed as is; nothing here checks it against a known set.
        /// </summary>
        public void removeCharacterProperty(int propID)
        {
            PowerPointMidPINVOKE.PowerPointTextSelectionProperties_removeCharacterProperty(swigCPtr, propID);
        }

        public void setCharacterProperties(SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__CharacterProperties_t properties, SWIGTYPE_p_quarefen__drawml__SchemeProvider colorSchemeProvider, DrawMLColor fontParameterColor)
        {
            // Each argument is reduced to its native pointer through its wrapper's getCPtr before
            // the call, so a null argument arrives as a zero handle.
            PowerPointMidPINVOKE.PowerPointTextSelectionProperties_setCharacterProperties(
                swigCPtr,
                SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__CharacterProperties_t.getCPtr(properties),
                SWIGTYPE_p_quarefen__drawml__SchemeProvider.getCPtr(colorSchemeProvider),
                DrawMLColor.getCPtr(fontParameterColor));
            // Any error recorded by the native side while applying the properties surfaces here as
            // a managed exception.
            ThrowPendingException();
        }

        #endregion

        #region Static helpers

        /// <summary>
        /// Integer in, integer out. A fractional size must be converted by the caller first; for
        /// example, (int)10.5f truncates to 10 before the offset is computed.
        /// </summary>
        public static int getBulletMarginOffset(int fontSize)
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_getBulletMarginOffset(fontSize);
        }

        public static int getNumberingMarginOffset(int fontSize)
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_getNumberingMarginOffset(fontSize);
        }

        /// <summary>
        /// The bounds and the default come from native on every call and are not cached.
        /// </summary>
        public static float minFontSize()
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_minFontSize();
        }

        public static float maxFontSize()
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_maxFontSize();
        }

        public static float defaultFontSize()
        {
            return PowerPointMidPINVOKE.PowerPointTextSelectionProperties_defaultFontSize();
        }

        public static IntVector getDefaultFontSizes()
        {
            // The ownership flag is false, so the returned IntVector is not marked as owner of the
            // native vector it wraps.
            return new IntVector(PowerPointMidPINVOKE.PowerPointTextSelectionProperties_getDefaultFontSizes(), false);
        }

        #endregion
    }
}
