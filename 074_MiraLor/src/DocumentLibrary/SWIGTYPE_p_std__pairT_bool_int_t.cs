/*
 * Wraps one native address for interop with no other state; getCPtr hands back the stored
 * HandleRef or a zero-address handle for null.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class SWIGTYPE_p_std__pairT_bool_int_t {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_std__pairT_bool_int_t(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_std__pairT_bool_int_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_std__pairT_bool_int_t obj) {
    if (obj != null) return obj.swigCPtr;
    return new HandleRef(null, IntPtr.Zero);
  }
}
}
