/*
 * Wraps a native pointer so it can be handed to native calls as a HandleRef. getCPtr returns the
 * stored handle, and a null argument or the parameterless constructor yields IntPtr.Zero.
 */
using System;
using System.Runtime.InteropServices;

namespace quarefen.wordbe {

public class SWIGTYPE_p_std__optionalT_quarefen__msw_pointT_quarefen__MeasureTypeT_int32_t_quarefen__DeclaredMeasureTypes__TwipsType_t_t_t {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_std__optionalT_quarefen__msw_pointT_quarefen__MeasureTypeT_int32_t_quarefen__DeclaredMeasureTypes__TwipsType_t_t_t(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_std__optionalT_quarefen__msw_pointT_quarefen__MeasureTypeT_int32_t_quarefen__DeclaredMeasureTypes__TwipsType_t_t_t() {
    // No owner object is attached, since there is no native memory to keep reachable.
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_std__optionalT_quarefen__msw_pointT_quarefen__MeasureTypeT_int32_t_quarefen__DeclaredMeasureTypes__TwipsType_t_t_t obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}
}
