/*
 * Holds an opaque native pointer in a HandleRef for passing to native calls, with no ownership or
 * disposal.
 */
using System;
using System.Runtime.InteropServices;

namespace quarefen.wordbe {

public class SWIGTYPE_p_boost__shared_ptrT_quarefen__VectorGraphic_t {
  private HandleRef swigCPtr;

  internal SWIGTYPE_p_boost__shared_ptrT_quarefen__VectorGraphic_t(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  protected SWIGTYPE_p_boost__shared_ptrT_quarefen__VectorGraphic_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  internal static HandleRef getCPtr(SWIGTYPE_p_boost__shared_ptrT_quarefen__VectorGraphic_t obj) {
    // A null wrapper becomes a zero handle.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
