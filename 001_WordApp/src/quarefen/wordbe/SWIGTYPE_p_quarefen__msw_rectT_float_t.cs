/*
 * Holds an opaque native pointer in a HandleRef so it can be handed back unchanged to native
 * calls.
 */
using System;
using System.Runtime.InteropServices;

namespace quarefen.wordbe {

public class SWIGTYPE_p_quarefen__msw_rectT_float_t {
  private HandleRef swigCPtr;

  internal SWIGTYPE_p_quarefen__msw_rectT_float_t(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  protected SWIGTYPE_p_quarefen__msw_rectT_float_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  internal static HandleRef getCPtr(SWIGTYPE_p_quarefen__msw_rectT_float_t obj) {
    // A null wrapper maps to a zero pointer instead of throwing.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
