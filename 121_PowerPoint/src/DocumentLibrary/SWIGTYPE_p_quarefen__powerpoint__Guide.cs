/*
 * Holds a native pointer opaquely: one constructor stores a given address, the parameterless one
 * stores zero, and getCPtr returns the stored handle or a zero one for null.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class SWIGTYPE_p_quarefen__powerpoint__Guide {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_quarefen__powerpoint__Guide(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_quarefen__powerpoint__Guide() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_quarefen__powerpoint__Guide obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}
}
