/*
 * Wraps a native character-formatting object. Each setter sends its value through P/Invoke to
 * CommonDotNetBEPINVOKE together with the stored handle. Dispose deletes the native object only
 * when this wrapper owns it. The handle is kept twice: once here, and once (after
 * CharacterProperties_SWIGUpcast) in the TextProperties base. For that reason disposal clears this
 * copy and then calls base.Dispose.
 */
namespace DocumentLibrary {
  using System;
  using System.Runtime.InteropServices;

  public class CharacterProperties : TextProperties {
    private HandleRef swigCPtr;

    /// <summary>
    /// The base receives the pointer after it passes through CharacterProperties_SWIGUpcast, while
    /// this class keeps the raw cPtr. The public int constructor always passes true for ownership;
    /// this constructor leaves that choice to the caller.
    /// </summary>
    public CharacterProperties(IntPtr cPtr, bool cMemoryOwn) : base(CommonDotNetBEPINVOKE.CharacterProperties_SWIGUpcast(cPtr), cMemoryOwn) {
      swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(CharacterProperties obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~CharacterProperties() {
      Dispose();
    }

    public override void Dispose() {
      // Ownership is cleared before delete_CharacterProperties runs. A second Dispose, or the
      // finalizer after an explicit call, then finds the flag false and does not delete again. The
      // handle is zeroed in either case, and base.Dispose runs on every call.
      lock(this) {
        if(swigCPtr.Handle != IntPtr.Zero) {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            CommonDotNetBEPINVOKE.delete_CharacterProperties(swigCPtr);
          }
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
        GC.SuppressFinalize(this);
        base.Dispose();
      }
    }

    /// <summary>
    /// Each of these constants is read once from native code during type initialization and then
    /// stays fixed for the process.
    /// </summary>
    public static readonly int SUBSCRIPT_BASELINE = CommonDotNetBEPINVOKE.CharacterProperties_SUBSCRIPT_BASELINE_get();
    public static readonly int SUPERSCRIPT_BASELINE = CommonDotNetBEPINVOKE.CharacterProperties_SUPERSCRIPT_BASELINE_get();
    public CharacterProperties(int charactersCovered) : this(CommonDotNetBEPINVOKE.new_CharacterProperties(charactersCovered), true) {
    }

    public void setBold(bool bold) {
      CommonDotNetBEPINVOKE.CharacterProperties_setBold(swigCPtr, bold);
    }

    public void setItalic(bool italic) {
      CommonDotNetBEPINVOKE.CharacterProperties_setItalic(swigCPtr, italic);
    }

    public void setUnderline(UnderlineStyle underline) {
      // An enum crosses as its underlying int, so any int cast to UnderlineStyle reaches native
      // code unchecked.
      CommonDotNetBEPINVOKE.CharacterProperties_setUnderline(swigCPtr, (int)underline);
    }

    public void setStrikethrough(StrikeStyle strikethrough) {
      CommonDotNetBEPINVOKE.CharacterProperties_setStrikethrough(swigCPtr, (int)strikethrough);
    }

    public void setBaseline(int baseline) {
      CommonDotNetBEPINVOKE.CharacterProperties_setBaseline(swigCPtr, baseline);
    }

    public void setFontColor(DrawMLColor color) {
      CommonDotNetBEPINVOKE.CharacterProperties_setFontColor(swigCPtr, DrawMLColor.getCPtr(color));
      // Methods that pass an object or string argument check afterwards for an exception recorded
      // during the native call and rethrow it here. The plain value setters above skip this check.
      if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    }

    public void setFontSizeInPoints(float fontSize) {
      CommonDotNetBEPINVOKE.CharacterProperties_setFontSizeInPoints(swigCPtr, fontSize);
    }

    public void setFont(string fontFamilyName, SWIGTYPE_p_quarefen__fonts__FontManager fontManager) {
      CommonDotNetBEPINVOKE.CharacterProperties_setFont(swigCPtr, fontFamilyName, SWIGTYPE_p_quarefen__fonts__FontManager.getCPtr(fontManager));
      if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    }
  }

}
