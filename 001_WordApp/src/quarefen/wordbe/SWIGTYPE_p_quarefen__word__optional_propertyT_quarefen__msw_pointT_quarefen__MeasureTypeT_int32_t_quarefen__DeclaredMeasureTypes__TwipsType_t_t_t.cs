/*
 * Keeps a raw native pointer inside a HandleRef. The first constructor stores the given pointer
 * with this wrapper as owner, and the parameterless one stores IntPtr.Zero. getCPtr exposes the
 * stored handle to native calls.
 */
using System;
using System.Runtime.InteropServices;

namespace quarefen.wordbe {

public class SWIGTYPE_p_quarefen__word__optional_propertyT_quarefen__msw_pointT_quarefen__MeasureTypeT_int32_t_quarefen__DeclaredMeasureTypes__TwipsType_t_t_t {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_quarefen__word__optional_propertyT_quarefen__msw_pointT_quarefen__MeasureTypeT_int32_t_quarefen__DeclaredMeasureTypes__TwipsType_t_t_t(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_quarefen__word__optional_propertyT_quarefen__msw_pointT_quarefen__MeasureTypeT_int32_t_quarefen__DeclaredMeasureTypes__TwipsType_t_t_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_quarefen__word__optional_propertyT_quarefen__msw_pointT_quarefen__MeasureTypeT_int32_t_quarefen__DeclaredMeasureTypes__TwipsType_t_t_t obj) {
    // For null the handle has no owner and a zero pointer, so the native side receives a null
    // pointer.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}
}
