/*
 * Pairs a native address with this wrapper in a HandleRef; the wrapper neither reads the memory
 * nor frees it, and getCPtr returns the pair for passing to native calls.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__SimpleShape_t {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__SimpleShape_t(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__SimpleShape_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__SimpleShape_t obj) {
    if (obj != null) return obj.swigCPtr;
    return new HandleRef(null, IntPtr.Zero);
  }
}
}
