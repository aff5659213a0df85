/*
 * Stores a native address without owning it, as the class has no finalizer or Dispose; getCPtr
 * returns the HandleRef, or a zero handle when passed null.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class SWIGTYPE_p_quarefen__shapes__ShapeGroup {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_quarefen__shapes__ShapeGroup(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_quarefen__shapes__ShapeGroup() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_quarefen__shapes__ShapeGroup obj) {
    if (obj != null) return obj.swigCPtr;
    return new HandleRef(null, IntPtr.Zero);
  }
}
}
