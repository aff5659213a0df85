/*
 * Wraps a native pointer in a HandleRef so managed code can pass it along without reading it.
 */
namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;

public class SWIGTYPE_p_boost__shared_ptrT_quarefen__powerpoint__Slide_t {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_boost__shared_ptrT_quarefen__powerpoint__Slide_t(global::System.IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_boost__shared_ptrT_quarefen__powerpoint__Slide_t() {
    swigCPtr = new HandleRef(null, global::System.IntPtr.Zero);
  }

  /// <summary>
  /// Returns the stored HandleRef, or a zero pointer with no owner when obj is null.
  /// </summary>
  public static HandleRef getCPtr(SWIGTYPE_p_boost__shared_ptrT_quarefen__powerpoint__Slide_t obj) {
    return (obj == null) ? new HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
  }
}

}
