/*
 * Turns a raw native address into a typed managed handle: the address goes into a HandleRef at
 * construction and is only read back by getCPtr for passing to native code.
 */
using System;
using System.Runtime.InteropServices;

namespace quarefen.wordbe
{

public class SWIGTYPE_p_std__optionalT_quarefen__msw_thicknessT_quarefen__MeasureTypeT_int32_t_quarefen__DeclaredMeasureTypes__TwipsType_t_t_t {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_std__optionalT_quarefen__msw_thicknessT_quarefen__MeasureTypeT_int32_t_quarefen__DeclaredMeasureTypes__TwipsType_t_t_t(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_std__optionalT_quarefen__msw_thicknessT_quarefen__MeasureTypeT_int32_t_quarefen__DeclaredMeasureTypes__TwipsType_t_t_t() {
    // Default instance: zero pointer, no wrapper, the same handle getCPtr gives for null.
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_std__optionalT_quarefen__msw_thicknessT_quarefen__MeasureTypeT_int32_t_quarefen__DeclaredMeasureTypes__TwipsType_t_t_t obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
