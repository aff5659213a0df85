/*
 * Holds a native pointer in a HandleRef; getCPtr returns it, or HandleRef(null, IntPtr.Zero) when
 * the wrapper is null.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class SWIGTYPE_p_std__ostringstream {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_std__ostringstream(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_std__ostringstream() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_std__ostringstream obj) {
    if (obj != null) return obj.swigCPtr;
    return new HandleRef(null, IntPtr.Zero);
  }
}
}
