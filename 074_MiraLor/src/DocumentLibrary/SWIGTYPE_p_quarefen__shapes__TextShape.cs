/*
 * Opaque holder for a native pointer: the constructors set the private HandleRef once and getCPtr
 * reads it, mapping a null wrapper to IntPtr.Zero.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class SWIGTYPE_p_quarefen__shapes__TextShape {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_quarefen__shapes__TextShape(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_quarefen__shapes__TextShape() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_quarefen__shapes__TextShape obj) {
    if (obj != null) return obj.swigCPtr;
    return new HandleRef(null, IntPtr.Zero);
  }
}
}
