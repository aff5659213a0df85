/*
 * Holds an opaque native pointer in a HandleRef for passing to native calls; getCPtr gives a zero
 * handle when the wrapper is null.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {

public class SWIGTYPE_p_SkFontStyle__Width {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_SkFontStyle__Width(global::System.IntPtr cPtr, bool futureUse) {
    // Making this wrapper the HandleRef owner keeps it reachable while the pointer is in use.
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_SkFontStyle__Width() {
    swigCPtr = new HandleRef(null, global::System.IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_SkFontStyle__Width obj) {
    return (obj == null) ? new HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
  }
}

}
