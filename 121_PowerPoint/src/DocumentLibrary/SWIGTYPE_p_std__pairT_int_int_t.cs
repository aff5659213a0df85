/*
 * Keeps a raw native pointer for later native calls and exposes it only through getCPtr. It does
 * no cleanup of its own.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {

public class SWIGTYPE_p_std__pairT_int_int_t {
  private HandleRef swigCPtr;

  internal SWIGTYPE_p_std__pairT_int_int_t(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  protected SWIGTYPE_p_std__pairT_int_int_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  internal static HandleRef getCPtr(SWIGTYPE_p_std__pairT_int_int_t obj) {
    // A null argument yields IntPtr.Zero.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
