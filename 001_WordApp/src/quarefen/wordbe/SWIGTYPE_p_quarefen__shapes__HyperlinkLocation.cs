/*
 * Carries a native pointer as an opaque object for passing between native calls.
 */
using System;
using System.Runtime.InteropServices;

namespace quarefen.wordbe
{

public class SWIGTYPE_p_quarefen__shapes__HyperlinkLocation {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_quarefen__shapes__HyperlinkLocation(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_quarefen__shapes__HyperlinkLocation() {
    // The default instance holds a zero pointer with no wrapper, matching what getCPtr returns for
    // null.
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_quarefen__shapes__HyperlinkLocation obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
