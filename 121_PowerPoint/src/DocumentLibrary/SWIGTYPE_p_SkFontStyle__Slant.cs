/*
 * Holds a native pointer as a HandleRef for passing to unmanaged calls, and getCPtr unwraps it.
 */
namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;

public class SWIGTYPE_p_SkFontStyle__Slant {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_SkFontStyle__Slant(global::System.IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_SkFontStyle__Slant() {
    swigCPtr = new HandleRef(null, global::System.IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_SkFontStyle__Slant obj) {
    // A null wrapper yields a zero pointer with no owner instead of throwing.
    return (obj == null) ? new HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
  }
}

}
