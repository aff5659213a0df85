using System;
using System.Runtime.InteropServices;

namespace quarefen.wordbe
{

public class SWIGTYPE_p_quarefen__MeasureTypeT_int32_t_quarefen__DeclaredMeasureTypes__TwipsType_t {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_quarefen__MeasureTypeT_int32_t_quarefen__DeclaredMeasureTypes__TwipsType_t(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_quarefen__MeasureTypeT_int32_t_quarefen__DeclaredMeasureTypes__TwipsType_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  /// <summary>
  /// A null argument yields a zero handle, which native code receives as a null pointer.
  /// </summary>
  public static HandleRef getCPtr(SWIGTYPE_p_quarefen__MeasureTypeT_int32_t_quarefen__DeclaredMeasureTypes__TwipsType_t obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
