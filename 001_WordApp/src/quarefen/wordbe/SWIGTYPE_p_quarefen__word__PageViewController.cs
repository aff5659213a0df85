/*
 * Opaque holder of a native pointer. getCPtr returns its HandleRef, and it returns a zero-pointer
 * handle when the wrapper is null or default-constructed.
 */
using System;
using System.Runtime.InteropServices;

namespace quarefen.wordbe {

public class SWIGTYPE_p_quarefen__word__PageViewController {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_quarefen__word__PageViewController(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_quarefen__word__PageViewController() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_quarefen__word__PageViewController obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}
}
