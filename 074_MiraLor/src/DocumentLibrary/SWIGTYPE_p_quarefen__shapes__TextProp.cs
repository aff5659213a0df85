/*
 * Wraps an opaque native pointer as a HandleRef that keeps this wrapper alive during native calls;
 * the parameterless constructor and getCPtr on null both give a zero handle.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {

public class SWIGTYPE_p_quarefen__shapes__TextProp {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_quarefen__shapes__TextProp(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_quarefen__shapes__TextProp() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_quarefen__shapes__TextProp obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
