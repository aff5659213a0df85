/*
 * Wraps a native pointer as a HandleRef owned by this object. getCPtr hands that handle to native
 * calls. Passing null gives a HandleRef with IntPtr.Zero, the same as an instance made with no
 * arguments.
 */
using System;
using System.Runtime.InteropServices;

namespace quarefen.wordbe {

public class SWIGTYPE_p_quarefen__msw_pointT_quarefen__MeasureTypeT_int32_t_quarefen__DeclaredMeasureTypes__TwipsType_t_t {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_quarefen__msw_pointT_quarefen__MeasureTypeT_int32_t_quarefen__DeclaredMeasureTypes__TwipsType_t_t(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_quarefen__msw_pointT_quarefen__MeasureTypeT_int32_t_quarefen__DeclaredMeasureTypes__TwipsType_t_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_quarefen__msw_pointT_quarefen__MeasureTypeT_int32_t_quarefen__DeclaredMeasureTypes__TwipsType_t_t obj) {
    // A null argument becomes a zero pointer rather than throwing.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}
}
