/*
 * Holds a native pointer opaquely between native calls.
 */
using System;
using System.Runtime.InteropServices;

namespace quarefen.wordbe
{

public class SWIGTYPE_p_std__chrono__milliseconds {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_std__chrono__milliseconds(IntPtr cPtr, bool futureUse) {
    // The HandleRef ties the pointer to this object so the object stays reachable during native
    // calls.
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_std__chrono__milliseconds() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_std__chrono__milliseconds obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
