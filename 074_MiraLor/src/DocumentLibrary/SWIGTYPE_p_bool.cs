/*
 * Keeps a native pointer in a HandleRef for interop calls; getCPtr returns that handle, or a zero
 * handle with no wrapper object when passed null.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class SWIGTYPE_p_bool {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_bool(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_bool() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_bool obj) {
    if (obj != null) return obj.swigCPtr;
    return new HandleRef(null, IntPtr.Zero);
  }
}
}
