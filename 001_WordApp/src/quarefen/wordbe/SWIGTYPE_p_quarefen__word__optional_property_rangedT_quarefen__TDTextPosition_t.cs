/*
 * Holds a native pointer as an opaque handle that managed code can pass back to native calls but
 * not inspect.
 */
using System;
using System.Runtime.InteropServices;

namespace quarefen.wordbe {

using System;
using System.Runtime.InteropServices;

public class SWIGTYPE_p_quarefen__word__optional_property_rangedT_quarefen__TDTextPosition_t {
  private HandleRef swigCPtr;

  internal SWIGTYPE_p_quarefen__word__optional_property_rangedT_quarefen__TDTextPosition_t(IntPtr cPtr, bool futureUse) {
    // The HandleRef keeps this wrapper reachable while the pointer is in a native call.
    swigCPtr = new HandleRef(this, cPtr);
  }

  protected SWIGTYPE_p_quarefen__word__optional_property_rangedT_quarefen__TDTextPosition_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  internal static HandleRef getCPtr(SWIGTYPE_p_quarefen__word__optional_property_rangedT_quarefen__TDTextPosition_t obj) {
    // A null wrapper becomes a zero pointer for the native side.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
