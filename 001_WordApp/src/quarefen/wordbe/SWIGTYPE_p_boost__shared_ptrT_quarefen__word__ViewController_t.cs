/*
 * Holds an unmanaged pointer in a HandleRef for passing to native calls. getCPtr yields that
 * handle, and a null wrapper or a parameterless one gives a zero pointer instead.
 */
using System;
using System.Runtime.InteropServices;

namespace quarefen.wordbe {

public class SWIGTYPE_p_boost__shared_ptrT_quarefen__word__ViewController_t {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_boost__shared_ptrT_quarefen__word__ViewController_t(IntPtr cPtr, bool futureUse) {
    // Tying the handle to this wrapper keeps the wrapper alive while a native call uses the
    // pointer.
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_boost__shared_ptrT_quarefen__word__ViewController_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_boost__shared_ptrT_quarefen__word__ViewController_t obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}
}
