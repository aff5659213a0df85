/*
 * Wraps an opaque native pointer in a HandleRef so it can be passed to native calls, and getCPtr
 * turns a null wrapper into a zero handle.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class SWIGTYPE_p_SkFontStyle__Weight {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_SkFontStyle__Weight(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_SkFontStyle__Weight() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_SkFontStyle__Weight obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}
}
