/*
 * Stores a native pointer in a HandleRef whose wrapper is this object, keeping the object alive
 * during platform invoke calls that take the handle.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class SWIGTYPE_p_quarefen__charts__Axis {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_quarefen__charts__Axis(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_quarefen__charts__Axis() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_quarefen__charts__Axis obj) {
    if (obj != null) return obj.swigCPtr;
    return new HandleRef(null, IntPtr.Zero);
  }
}
}
