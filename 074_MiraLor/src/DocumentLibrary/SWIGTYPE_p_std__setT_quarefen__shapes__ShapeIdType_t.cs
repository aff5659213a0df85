/*
 * Opaque native pointer holder: the two-argument constructor keeps the address, the parameterless
 * constructor keeps IntPtr.Zero, and getCPtr returns whichever was stored, or zero for a null
 * wrapper.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class SWIGTYPE_p_std__setT_quarefen__shapes__ShapeIdType_t {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_std__setT_quarefen__shapes__ShapeIdType_t(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_std__setT_quarefen__shapes__ShapeIdType_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_std__setT_quarefen__shapes__ShapeIdType_t obj) {
    if (obj != null) return obj.swigCPtr;
    return new HandleRef(null, IntPtr.Zero);
  }
}
}
