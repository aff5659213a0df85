/*
 * Stores a native pointer in a HandleRef whose wrapper is this object, so the wrapper stays alive
 * while the handle is in use by a native call.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class SWIGTYPE_p_std__unordered_setT_long_t {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_std__unordered_setT_long_t(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_std__unordered_setT_long_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  /// <summary>
  /// A null argument gives a zero handle rather than an exception.
  /// </summary>
  public static HandleRef getCPtr(SWIGTYPE_p_std__unordered_setT_long_t obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}
}
