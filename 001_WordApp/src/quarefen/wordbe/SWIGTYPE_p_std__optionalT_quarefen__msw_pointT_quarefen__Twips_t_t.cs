/*
 * Wraps a native pointer in a typed class so managed code can hold it and pass it back without
 * access to what it points to.
 */
using System;
using System.Runtime.InteropServices;

namespace quarefen.wordbe
{

public class SWIGTYPE_p_std__optionalT_quarefen__msw_pointT_quarefen__Twips_t_t {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_std__optionalT_quarefen__msw_pointT_quarefen__Twips_t_t(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_std__optionalT_quarefen__msw_pointT_quarefen__Twips_t_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_std__optionalT_quarefen__msw_pointT_quarefen__Twips_t_t obj) {
    // Null yields a zero-pointer handle.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
