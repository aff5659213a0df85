/*
 * Wraps an untyped native address in a typed managed class, so only this pointer kind can be
 * passed where this class is expected.
 */
using System;
using System.Runtime.InteropServices;

namespace quarefen.wordbe
{

public class SWIGTYPE_p_quarefen__word__WordPageShapeOwner {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_quarefen__word__WordPageShapeOwner(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_quarefen__word__WordPageShapeOwner() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_quarefen__word__WordPageShapeOwner obj) {
    // Null maps to a zero pointer.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
