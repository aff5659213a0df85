/*
 * Describes the formatting of a text selection through a native object, in three groups. Character
 * settings cover bold, italic, font, color, highlight and baseline. Paragraph settings cover
 * alignment, direction, spacing, indentation and tab stops. List settings cover bullets and
 * numbering. Most settings come as a setter and getter pair plus a hasSame or isSame query that
 * returns a native bool for that setting. Some returned wrappers own their native object: colors,
 * the custom bullet scheme, and the current character and paragraph property sets. Others only
 * point at native data: tab stops, TextProp, the bullet picture and the default font sizes. Static
 * members read font-size limits and margin offsets without an instance.
 */
namespace DocumentLibrary {
  using System;
  using System.Runtime.InteropServices;

  public class TextSelectionProperties : IDisposable {
    private HandleRef swigCPtr;
    protected bool swigCMemOwn;

    /// <summary>
    /// swigCMemOwn decides whether Dispose deletes the native object; a wrapper around a pointer it
    /// does not own is built with false.
    /// </summary>
    public TextSelectionProperties(IntPtr cPtr, bool cMemoryOwn) {
      swigCMemOwn = cMemoryOwn;
      swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(TextSelectionProperties obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~TextSelectionProperties() {
      Dispose();
    }

    public virtual void Dispose() {
      // Ownership is dropped before delete_TextSelectionProperties and the handle is then zeroed.
      // A repeated Dispose, or the later finalizer, therefore deletes nothing more.
      // GC.SuppressFinalize runs on every call.
      lock(this) {
        if(swigCPtr.Handle != IntPtr.Zero) {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            CommonDotNetBEPINVOKE.delete_TextSelectionProperties(swigCPtr);
          }
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
        GC.SuppressFinalize(this);
      }
    }

    public TextSelectionProperties() : this(CommonDotNetBEPINVOKE.new_TextSelectionProperties(), true) {
    }

    /// <summary>
    /// Plain value setters make no pending-exception check, unlike the setters that take a string
    /// or an object.
    /// </summary>
    public void setBold(bool bold) {
      CommonDotNetBEPINVOKE.TextSelectionProperties_setBold(swigCPtr, bold);
    }

    public bool isBold() {
      bool ret = CommonDotNetBEPINVOKE.TextSelectionProperties_isBold(swigCPtr);
      return ret;
    }

    public void setItalic(bool italic) {
      CommonDotNetBEPINVOKE.TextSelectionProperties_setItalic(swigCPtr, italic);
    }

    public bool isItalic() {
      bool ret = CommonDotNetBEPINVOKE.TextSelectionProperties_isItalic(swigCPtr);
      return ret;
    }

    /// <summary>
    /// Takes a bool, unlike CharacterProperties.setUnderline, which takes an UnderlineStyle enum.
    /// </summary>
    public void setUnderline(bool underlined) {
      CommonDotNetBEPINVOKE.TextSelectionProperties_setUnderline(swigCPtr, underlined);
    }

    public bool isUnderlined() {
      bool ret = CommonDotNetBEPINVOKE.TextSelectionProperties_isUnderlined(swigCPtr);
      return ret;
    }

    /// <summary>
    /// Also a bool here, whereas CharacterProperties.setStrikethrough takes a StrikeStyle enum.
    /// </summary>
    public void setStrikethrough(bool strikethrough) {
      CommonDotNetBEPINVOKE.TextSelectionProperties_setStrikethrough(swigCPtr, strikethrough);
    }

    public bool getStrikethrough() {
      bool ret = CommonDotNetBEPINVOKE.TextSelectionProperties_getStrikethrough(swigCPtr);
      return ret;
    }

    /// <summary>
    /// Takes a plain int. CharacterProperties exposes SUBSCRIPT_BASELINE and SUPERSCRIPT_BASELINE
    /// as constants read from native code.
    /// </summary>
    public void setBaseline(int baseline) {
      CommonDotNetBEPINVOKE.TextSelectionProperties_setBaseline(swigCPtr, baseline);
    }

    public int getBaseline() {
      int ret = CommonDotNetBEPINVOKE.TextSelectionProperties_getBaseline(swigCPtr);
      return ret;
    }

    public bool isSubscript() {
      bool ret = CommonDotNetBEPINVOKE.TextSelectionProperties_isSubscript(swigCPtr);
      return ret;
    }

    public bool isSuperscript() {
      bool ret = CommonDotNetBEPINVOKE.TextSelectionProperties_isSuperscript(swigCPtr);
      return ret;
    }

    public bool multipleBaselines() {
      bool ret = CommonDotNetBEPINVOKE.TextSelectionProperties_multipleBaselines(swigCPtr);
      return ret;
    }

    public string getActualFontName() {
      string ret = CommonDotNetBEPINVOKE.TextSelectionProperties_getActualFontName(swigCPtr);
      return ret;
    }

    public void setActualFontName(string fontName) {
      CommonDotNetBEPINVOKE.TextSelectionProperties_setActualFontName(swigCPtr, fontName);
      // The string setter checks for a pending native exception and rethrows it.
      if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    }

    public bool hasSameFontName() {
      bool ret = CommonDotNetBEPINVOKE.TextSelectionProperties_hasSameFontName(swigCPtr);
      return ret;
    }

    public bool hasSameFontColor() {
      bool ret = CommonDotNetBEPINVOKE.TextSelectionProperties_hasSameFontColor(swigCPtr);
      return ret;
    }

    public void setFontColor(DrawMLColor fontColor) {
      CommonDotNetBEPINVOKE.TextSelectionProperties_setFontColor(swigCPtr, DrawMLColor.getCPtr(fontColor));
      if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    }

    public DrawMLColor getFontColor() {
      IntPtr cPtr = CommonDotNetBEPINVOKE.TextSelectionProperties_getFontColor(swigCPtr);
      // A zero pointer returns null. Otherwise the DrawMLColor is created with ownership true, so
      // its own disposal, not this object's, releases the returned native object.
      DrawMLColor ret = (cPtr == IntPtr.Zero) ? null : new DrawMLColor(cPtr, true);
      return ret;
    }

    public void setFontSize(float fontSize) {
      CommonDotNetBEPINVOKE.TextSelectionProperties_setFontSize(swigCPtr, fontSize);
    }

    public float getFontSize() {
      float ret = CommonDotNetBEPINVOKE.TextSelectionProperties_getFontSize(swigCPtr);
      return ret;
    }

    public bool hasSameFontSize() {
      bool ret = CommonDotNetBEPINVOKE.TextSelectionProperties_hasSameFontSize(swigCPtr);
      return ret;
    }

    public void setLanguageCode(int languageCode) {
      CommonDotNetBEPINVOKE.TextSelectionProperties_setLanguageCode(swigCPtr, languageCode);
    }

    public int getLanguageCode() {
      int ret = CommonDotNetBEPINVOKE.TextSelectionProperties_getLanguageCode(swigCPtr);
      return ret;
    }

    public bool hasSameHighlightColor() {
      bool ret = CommonDotNetBEPINVOKE.TextSelectionProperties_hasSameHighlightColor(swigCPtr);
      return ret;
    }

    public void setHighlight(DrawMLColor highlight) {
      // A null highlight becomes a zero handle through DrawMLColor.getCPtr. Any exception raised
      // natively is rethrown after the call.
      CommonDotNetBEPINVOKE.TextSelectionProperties_setHighlight(swigCPtr, DrawMLColor.getCPtr(highlight));
      if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    }

    public bool hasHighlight() {
      bool ret = CommonDotNetBEPINVOKE.TextSelectionProperties_hasHighlight(swigCPtr);
      return ret;
    }

    public DrawMLColor getHighlightColor() {
      IntPtr cPtr = CommonDotNetBEPINVOKE.TextSelectionProperties_getHighlightColor(swigCPtr);
      // Same ownership rule as getFontColor: null on a zero pointer, otherwise an owning wrapper.
      DrawMLColor ret = (cPtr == IntPtr.Zero) ? null : new DrawMLColor(cPtr, true);
      return ret;
    }

    public bool hasBullets() {
      bool ret = CommonDotNetBEPINVOKE.TextSelectionProperties_hasBullets(swigCPtr);
      return ret;
    }

    public bool shouldSelectBulletType() {
      bool ret = CommonDotNetBEPINVOKE.TextSelectionProperties_shouldSelectBulletType(swigCPtr);
      return ret;
    }

    /// <summary>
    /// The codepoint goes through as an int, with no range check on this side.
    /// </summary>
    public void setBulletChar(int codepoint) {
      CommonDotNetBEPINVOKE.TextSelectionProperties_setBulletChar(swigCPtr, codepoint);
    }

    public int getBulletChar() {
      int ret = CommonDotNetBEPINVOKE.TextSelectionProperties_getBulletChar(swigCPtr);
      return ret;
    }

    public PredefinedBulletScheme getPredefinedBulletScheme() {
      // The native int is cast straight to PredefinedBulletScheme. C# accepts any int in such a
      // cast, so a value with no named member arrives as a bare number rather than an error.
      PredefinedBulletScheme ret = (PredefinedBulletScheme)CommonDotNetBEPINVOKE.TextSelectionProperties_getPredefinedBulletScheme(swigCPtr);
      return ret;
    }

    public bool hasSameCustomBullet() {
      bool ret = CommonDotNetBEPINVOKE.TextSelectionProperties_hasSameCustomBullet(swigCPtr);
      return ret;
    }

    public BulletScheme getCustomBulletScheme() {
      // Unlike the color getters, this one makes no zero check, so a BulletScheme wrapper is
      // always returned and owns whatever pointer came back.
      BulletScheme ret = new BulletScheme(CommonDotNetBEPINVOKE.TextSelectionProperties_getCustomBulletScheme(swigCPtr), true);
      return ret;
    }

    public string getBulletFont() {
      string ret = CommonDotNetBEPINVOKE.TextSelectionProperties_getBulletFont(swigCPtr);
      return ret;
    }

    public bool hasNumbering() {
      bool ret = CommonDotNetBEPINVOKE.TextSelectionProperties_hasNumbering(swigCPtr);
      return ret;
    }

    public bool shouldSelectNumberingScheme() {
      bool ret = CommonDotNetBEPINVOKE.TextSelectionProperties_shouldSelectNumberingScheme(swigCPtr);
      return ret;
    }

    public void setNumberingScheme(NumberingScheme numberingScheme) {
      // The enum crosses as its int value; getNumberingScheme casts the returned int back without
      // checking it.
      CommonDotNetBEPINVOKE.TextSelectionProperties_setNumberingScheme(swigCPtr, (int)numberingScheme);
    }

    public NumberingScheme getNumberingScheme() {
      NumberingScheme ret = (NumberingScheme)CommonDotNetBEPINVOKE.TextSelectionProperties_getNumberingScheme(swigCPtr);
      return ret;
    }

    public void setStartNumber(int startNumber) {
      CommonDotNetBEPINVOKE.TextSelectionProperties_setStartNumber(swigCPtr, startNumber);
    }

    public int getStartNumber() {
      int ret = CommonDotNetBEPINVOKE.TextSelectionProperties_getStartNumber(swigCPtr);
      return ret;
    }

    public bool shouldSelectStartNumber() {
      bool ret = CommonDotNetBEPINVOKE.TextSelectionProperties_shouldSelectStartNumber(swigCPtr);
      return ret;
    }

    public bool selectionHasSameBulletSize() {
      bool ret = CommonDotNetBEPINVOKE.TextSelectionProperties_selectionHasSameBulletSize(swigCPtr);
      return ret;
    }

    public int getBulletSize() {
      int ret = CommonDotNetBEPINVOKE.TextSelectionProperties_getBulletSize(swigCPtr);
      return ret;
    }

    /// <summary>
    /// The bullet size and its unit come from separate calls. SpacingUnits is the same enum used
    /// for line spacing.
    /// </summary>
    public SpacingUnits getBulletSizeType() {
      SpacingUnits ret = (SpacingUnits)CommonDotNetBEPINVOKE.TextSelectionProperties_getBulletSizeType(swigCPtr);
      return ret;
    }

    public bool selectionHasSameBulletColor() {
      bool ret = CommonDotNetBEPINVOKE.TextSelectionProperties_selectionHasSameBulletColor(swigCPtr);
      return ret;
    }

    public DrawMLColor getBulletColor() {
      IntPtr cPtr = CommonDotNetBEPINVOKE.TextSelectionProperties_getBulletColor(swigCPtr);
      // Another owning color wrapper, or null when native code returns a zero pointer.
      DrawMLColor ret = (cPtr == IntPtr.Zero) ? null : new DrawMLColor(cPtr, true);
      return ret;
    }

    public bool hasBulletPicture() {
      bool ret = CommonDotNetBEPINVOKE.TextSelectionProperties_hasBulletPicture(swigCPtr);
      return ret;
    }

    public bool hasSameBulletPicture() {
      bool ret = CommonDotNetBEPINVOKE.TextSelectionProperties_hasSameBulletPicture(swigCPtr);
      return ret;
    }

    public SWIGTYPE_p_boost__shared_ptrT_quarefen__awt__ImageSource_t getBulletPictureIfSame() {
      // Built without ownership and without a zero check, so a wrapper is returned in every case.
      // Disposing it never deletes the native object.
      SWIGTYPE_p_boost__shared_ptrT_quarefen__awt__ImageSource_t ret = new SWIGTYPE_p_boost__shared_ptrT_quarefen__awt__ImageSource_t(CommonDotNetBEPINVOKE.TextSelectionProperties_getBulletPictureIfSame(swigCPtr), false);
      return ret;
    }

    public void setAlignmentType(TextAlignment alignmentType) {
      CommonDotNetBEPINVOKE.TextSelectionProperties_setAlignmentType(swigCPtr, (int)alignmentType);
    }

    public TextAlignment getAlignmentType() {
      TextAlignment ret = (TextAlignment)CommonDotNetBEPINVOKE.TextSelectionProperties_getAlignmentType(swigCPtr);
      return ret;
    }

    public void setParagraphDirection(ParagraphDirection direction) {
      CommonDotNetBEPINVOKE.TextSelectionProperties_setParagraphDirection(swigCPtr, (int)direction);
    }

    public ParagraphDirection getParagraphDirection() {
      ParagraphDirection ret = (ParagraphDirection)CommonDotNetBEPINVOKE.TextSelectionProperties_getParagraphDirection(swigCPtr);
      return ret;
    }

    /// <summary>
    /// The value and its unit go in together but are read back separately, through getLineSpacing
    /// and getLineSpacingType.
    /// </summary>
    public void setLineSpacing(float lineSpacing, SpacingUnits spacingType) {
      CommonDotNetBEPINVOKE.TextSelectionProperties_setLineSpacing(swigCPtr, lineSpacing, (int)spacingType);
    }

    public float getLineSpacing() {
      float ret = CommonDotNetBEPINVOKE.TextSelectionProperties_getLineSpacing(swigCPtr);
      return ret;
    }

    public SpacingUnits getLineSpacingType() {
      SpacingUnits ret = (SpacingUnits)CommonDotNetBEPINVOKE.TextSelectionProperties_getLineSpacingType(swigCPtr);
      return ret;
    }

    public bool isSameLineSpacing() {
      bool ret = CommonDotNetBEPINVOKE.TextSelectionProperties_isSameLineSpacing(swigCPtr);
      return ret;
    }

    public void setSpacingBefore(float spacingBefore) {
      CommonDotNetBEPINVOKE.TextSelectionProperties_setSpacingBefore(swigCPtr, spacingBefore);
    }

    public float getSpacingBefore() {
      float ret = CommonDotNetBEPINVOKE.TextSelectionProperties_getSpacingBefore(swigCPtr);
      return ret;
    }

    public bool isSameSpacingBefore() {
      bool ret = CommonDotNetBEPINVOKE.TextSelectionProperties_isSameSpacingBefore(swigCPtr);
      return ret;
    }

    public void setSpacingAfter(float spacingAfter) {
      CommonDotNetBEPINVOKE.TextSelectionProperties_setSpacingAfter(swigCPtr, spacingAfter);
    }

    public float getSpacingAfter() {
      float ret = CommonDotNetBEPINVOKE.TextSelectionProperties_getSpacingAfter(swigCPtr);
      return ret;
    }

    public bool isSameSpacingAfter() {
      bool ret = CommonDotNetBEPINVOKE.TextSelectionProperties_isSameSpacingAfter(swigCPtr);
      return ret;
    }

    public void setIndentation(float indentation) {
      CommonDotNetBEPINVOKE.TextSelectionProperties_setIndentation(swigCPtr, indentation);
    }

    public float getIndentation() {
      float ret = CommonDotNetBEPINVOKE.TextSelectionProperties_getIndentation(swigCPtr);
      return ret;
    }

    public bool isSameIndentation() {
      bool ret = CommonDotNetBEPINVOKE.TextSelectionProperties_isSameIndentation(swigCPtr);
      return ret;
    }

    /// <summary>
    /// Type and value are set in one call. They are read back through
    /// getSpecialParagraphIndentationType and getSpecialParagraphIndentationValue;
    /// getFirstLineIndentation and getHangingIndentation are separate getters.
    /// </summary>
    public void setSpecialParagraphIndentation(SpecialIndentationTypes type, float specialIndentation) {
      CommonDotNetBEPINVOKE.TextSelectionProperties_setSpecialParagraphIndentation(swigCPtr, (int)type, specialIndentation);
    }

    public SpecialIndentationTypes getSpecialParagraphIndentationType() {
      SpecialIndentationTypes ret = (SpecialIndentationTypes)CommonDotNetBEPINVOKE.TextSelectionProperties_getSpecialParagraphIndentationType(swigCPtr);
      return ret;
    }

    public float getFirstLineIndentation() {
      float ret = CommonDotNetBEPINVOKE.TextSelectionProperties_getFirstLineIndentation(swigCPtr);
      return ret;
    }

    public float getHangingIndentation() {
      float ret = CommonDotNetBEPINVOKE.TextSelectionProperties_getHangingIndentation(swigCPtr);
      return ret;
    }

    public float getSpecialParagraphIndentationValue() {
      float ret = CommonDotNetBEPINVOKE.TextSelectionProperties_getSpecialParagraphIndentationValue(swigCPtr);
      return ret;
    }

    public bool isSameSpecialParagraphIndentation() {
      bool ret = CommonDotNetBEPINVOKE.TextSelectionProperties_isSameSpecialParagraphIndentation(swigCPtr);
      return ret;
    }

    public bool getNoProof() {
      bool ret = CommonDotNetBEPINVOKE.TextSelectionProperties_getNoProof(swigCPtr);
      return ret;
    }

    public void setNoProof(bool noProof) {
      CommonDotNetBEPINVOKE.TextSelectionProperties_setNoProof(swigCPtr, noProof);
    }

    /// <summary>
    /// The float goes straight through, with no range check on this side.
    /// </summary>
    public void setDefaultTabStops(float defaultTabStops) {
      CommonDotNetBEPINVOKE.TextSelectionProperties_setDefaultTabStops(swigCPtr, defaultTabStops);
    }

    public float getDefaultTabStops() {
      float ret = CommonDotNetBEPINVOKE.TextSelectionProperties_getDefaultTabStops(swigCPtr);
      return ret;
    }

    public bool hasSameDefaultTabStops() {
      bool ret = CommonDotNetBEPINVOKE.TextSelectionProperties_hasSameDefaultTabStops(swigCPtr);
      return ret;
    }

    public void setTabStops(TabStopVector tabStops) {
      // A null vector becomes a zero handle. Any exception raised natively is rethrown after the
      // call.
      CommonDotNetBEPINVOKE.TextSelectionProperties_setTabStops(swigCPtr, TabStopVector.getCPtr(tabStops));
      if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    }

    public TabStopVector getTabStops() {
      // Built with ownership false and with no zero check. The returned wrapper never deletes the
      // native vector.
      TabStopVector ret = new TabStopVector(CommonDotNetBEPINVOKE.TextSelectionProperties_getTabStops(swigCPtr), false);
      return ret;
    }

    public bool hasSameTabStops() {
      bool ret = CommonDotNetBEPINVOKE.TextSelectionProperties_hasSameTabStops(swigCPtr);
      return ret;
    }

    public SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__CharacterProperties_t getCurrentCharacterProperties() {
      // Created with ownership true, so the returned wrapper is responsible for the native
      // shared-pointer object it receives. The paragraph getter below follows the same rule.
      SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__CharacterProperties_t ret = new SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__CharacterProperties_t(CommonDotNetBEPINVOKE.TextSelectionProperties_getCurrentCharacterProperties(swigCPtr), true);
      return ret;
    }

    public SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__ParagraphProperties_t getCurrentParagraphProperties() {
      SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__ParagraphProperties_t ret = new SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__ParagraphProperties_t(CommonDotNetBEPINVOKE.TextSelectionProperties_getCurrentParagraphProperties(swigCPtr), true);
      return ret;
    }

    public void setCharacterProperty(SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__TextProp_t prop) {
      // The prop is passed by its native pointer, and an exception recorded during the call is
      // rethrown afterwards.
      CommonDotNetBEPINVOKE.TextSelectionProperties_setCharacterProperty(swigCPtr, SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__TextProp_t.getCPtr(prop));
      if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    }

    public void removeCharacterProperty(int propID) {
      // No pending-exception check follows this call, unlike setCharacterProperty.
      CommonDotNetBEPINVOKE.TextSelectionProperties_removeCharacterProperty(swigCPtr, propID);
    }

    public TextProp getCharacterProperty(int propID) {
      IntPtr cPtr = CommonDotNetBEPINVOKE.TextSelectionProperties_getCharacterProperty(swigCPtr, propID);
      // Returns a borrowed TextProp with ownership false, or null when native code returns a zero
      // pointer for propID.
      TextProp ret = (cPtr == IntPtr.Zero) ? null : new TextProp(cPtr, false);
      return ret;
    }

    public void setCharacterProperties(SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__CharacterProperties_t properties, SWIGTYPE_p_quarefen__drawml__SchemeProvider colorSchemeProvider, DrawMLColor fontParameterColor) {
      // Each argument crosses by its native pointer, so a null argument becomes a zero handle
      // through its getCPtr. Any exception raised natively is rethrown.
      CommonDotNetBEPINVOKE.TextSelectionProperties_setCharacterProperties(swigCPtr, SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__CharacterProperties_t.getCPtr(properties), SWIGTYPE_p_quarefen__drawml__SchemeProvider.getCPtr(colorSchemeProvider), DrawMLColor.getCPtr(fontParameterColor));
      if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    }

    public void mergeCharacterProperties(CharacterProperties properties, DrawMLColor fontParameterColor) {
      // Takes the C# CharacterProperties wrapper directly, whereas setCharacterProperties takes a
      // shared-pointer wrapper.
      CommonDotNetBEPINVOKE.TextSelectionProperties_mergeCharacterProperties(swigCPtr, CharacterProperties.getCPtr(properties), DrawMLColor.getCPtr(fontParameterColor));
      if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    }

    public static int getBulletMarginOffset(int fontSize) {
      // Static: the result depends only on fontSize and native code, and reads no selection state.
      int ret = CommonDotNetBEPINVOKE.TextSelectionProperties_getBulletMarginOffset(fontSize);
      return ret;
    }

    public static int getNumberingMarginOffset(int fontSize) {
      int ret = CommonDotNetBEPINVOKE.TextSelectionProperties_getNumberingMarginOffset(fontSize);
      return ret;
    }

    public static float minFontSize() {
      // minFontSize, maxFontSize and defaultFontSize each call native code every time; nothing is
      // cached here.
      float ret = CommonDotNetBEPINVOKE.TextSelectionProperties_minFontSize();
      return ret;
    }

    public static float maxFontSize() {
      float ret = CommonDotNetBEPINVOKE.TextSelectionProperties_maxFontSize();
      return ret;
    }

    public static float defaultFontSize() {
      float ret = CommonDotNetBEPINVOKE.TextSelectionProperties_defaultFontSize();
      return ret;
    }

    public static IntVector getDefaultFontSizes() {
      // Non-owning IntVector, so disposing the returned wrapper does not delete the native vector.
      IntVector ret = new IntVector(CommonDotNetBEPINVOKE.TextSelectionProperties_getDefaultFontSizes(), false);
      return ret;
    }

    public bool currentTextSelectionHasDifferentIndentation(ParagraphProperties formatting) {
      // The given paragraph formatting is compared against the selection in native code. A pending
      // exception is thrown before any result is returned.
      bool ret = CommonDotNetBEPINVOKE.TextSelectionProperties_currentTextSelectionHasDifferentIndentation(swigCPtr, ParagraphProperties.getCPtr(formatting));
      if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

    public bool currentTextSelectionHasDifferentSpacing(ParagraphProperties formatting) {
      // Same pattern as the indentation check: native comparison, then a pending-exception check
      // before the bool is returned.
      bool ret = CommonDotNetBEPINVOKE.TextSelectionProperties_currentTextSelectionHasDifferentSpacing(swigCPtr, ParagraphProperties.getCPtr(formatting));
      if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    }

  }

}
