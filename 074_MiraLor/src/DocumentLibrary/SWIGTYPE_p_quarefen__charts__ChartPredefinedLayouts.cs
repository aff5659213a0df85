/*
 * Wraps a raw native pointer with no other state; both constructors set swigCPtr once, and getCPtr
 * reads it, returning a zero handle for a null wrapper.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class SWIGTYPE_p_quarefen__charts__ChartPredefinedLayouts {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_quarefen__charts__ChartPredefinedLayouts(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_quarefen__charts__ChartPredefinedLayouts() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_quarefen__charts__ChartPredefinedLayouts obj) {
    if (obj != null) return obj.swigCPtr;
    return new HandleRef(null, IntPtr.Zero);
  }
}
}
