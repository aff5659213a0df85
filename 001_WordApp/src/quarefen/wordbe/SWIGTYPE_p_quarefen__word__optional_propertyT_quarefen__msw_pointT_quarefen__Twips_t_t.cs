/*
 * Gives a native pointer a distinct managed type; instances are made from a raw address or empty,
 * and getCPtr turns them back into a HandleRef for native calls.
 */
using System;
using System.Runtime.InteropServices;

namespace quarefen.wordbe
{

public class SWIGTYPE_p_quarefen__word__optional_propertyT_quarefen__msw_pointT_quarefen__Twips_t_t {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_quarefen__word__optional_propertyT_quarefen__msw_pointT_quarefen__Twips_t_t(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_quarefen__word__optional_propertyT_quarefen__msw_pointT_quarefen__Twips_t_t() {
    // Empty instance: zero pointer, no wrapper object.
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_quarefen__word__optional_propertyT_quarefen__msw_pointT_quarefen__Twips_t_t obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
