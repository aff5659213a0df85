/*
 * Holds a native pointer received from interop and returns it as a HandleRef through getCPtr; the
 * class does not read, copy or release the pointed-to memory.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class SWIGTYPE_p_quarefen__charts__ChartShape {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_quarefen__charts__ChartShape(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_quarefen__charts__ChartShape() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_quarefen__charts__ChartShape obj) {
    if (obj != null) return obj.swigCPtr;
    return new HandleRef(null, IntPtr.Zero);
  }
}
}
