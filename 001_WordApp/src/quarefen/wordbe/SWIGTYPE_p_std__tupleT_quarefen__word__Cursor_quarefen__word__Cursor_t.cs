/*
 * Keeps a native pointer opaque in managed code; the class has no member that reads or frees what
 * the pointer addresses.
 */
using System;
using System.Runtime.InteropServices;

namespace quarefen.wordbe
{

public class SWIGTYPE_p_std__tupleT_quarefen__word__Cursor_quarefen__word__Cursor_t {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_std__tupleT_quarefen__word__Cursor_quarefen__word__Cursor_t(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_std__tupleT_quarefen__word__Cursor_quarefen__word__Cursor_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_std__tupleT_quarefen__word__Cursor_quarefen__word__Cursor_t obj) {
    // A null object maps to a zero pointer so native calls can receive null.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
