/*
 * Holds a native address in a HandleRef whose wrapper is this instance, so the instance is kept
 * alive during platform invoke calls that receive it; getCPtr returns the handle, substituting
 * IntPtr.Zero for null.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class SWIGTYPE_p_std__vectorT_boost__shared_ptrT_quarefen__shapes__TextProp_t_t {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_std__vectorT_boost__shared_ptrT_quarefen__shapes__TextProp_t_t(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_std__vectorT_boost__shared_ptrT_quarefen__shapes__TextProp_t_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_std__vectorT_boost__shared_ptrT_quarefen__shapes__TextProp_t_t obj) {
    if (obj != null) return obj.swigCPtr;
    return new HandleRef(null, IntPtr.Zero);
  }
}
}
