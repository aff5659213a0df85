/*
 * Stores a pointer produced by native code in a HandleRef tied to this object and returns it
 * unchanged through getCPtr, or a zero handle if given null.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class SWIGTYPE_p_std__pairT_bool_std__string_t {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_std__pairT_bool_std__string_t(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_std__pairT_bool_std__string_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_std__pairT_bool_std__string_t obj) {
    if (obj != null) return obj.swigCPtr;
    return new HandleRef(null, IntPtr.Zero);
  }
}
}
