/*
 * Holds an opaque native pointer in a HandleRef, which managed code can pass back to native calls
 * without reading it.
 */
namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;

public class SWIGTYPE_p_long_double {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_long_double(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_long_double() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_long_double obj) {
    // A null wrapper yields a zero pointer.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
