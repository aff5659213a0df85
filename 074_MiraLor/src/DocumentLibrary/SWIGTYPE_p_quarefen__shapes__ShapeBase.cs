/*
 * Holds an opaque native pointer in a HandleRef keyed to this instance, so the instance stays
 * reachable while a platform invoke call uses the handle from getCPtr.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class SWIGTYPE_p_quarefen__shapes__ShapeBase {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_quarefen__shapes__ShapeBase(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_quarefen__shapes__ShapeBase() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_quarefen__shapes__ShapeBase obj) {
    if (obj != null) return obj.swigCPtr;
    return new HandleRef(null, IntPtr.Zero);
  }
}
}
