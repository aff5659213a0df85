/*
 * Holds a native pointer as an opaque handle for passing to native calls.
 */
namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;

public class SWIGTYPE_p_boost__unordered_setT_long_t {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_boost__unordered_setT_long_t(IntPtr cPtr, bool futureUse) {
    // Tying the handle to this keeps the wrapper reachable while a native call uses the pointer;
    // futureUse is ignored.
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_boost__unordered_setT_long_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_boost__unordered_setT_long_t obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
