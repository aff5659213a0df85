/*
 * Holds an opaque native pointer in a HandleRef so native calls can receive it back, while managed
 * code never reads its contents; getCPtr supplies that handle.
 */
namespace quarefen.wordbe {

using System;
using System.Runtime.InteropServices;

public class SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__ShapePropertiesDelta_t {
  private HandleRef swigCPtr;

  internal SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__ShapePropertiesDelta_t(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  protected SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__ShapePropertiesDelta_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  internal static HandleRef getCPtr(SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__ShapePropertiesDelta_t obj) {
    // A null wrapper yields a zero pointer instead of throwing.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
