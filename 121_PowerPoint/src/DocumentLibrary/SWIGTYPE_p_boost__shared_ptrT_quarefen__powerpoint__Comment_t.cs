/*
 * Holds an opaque native pointer in a HandleRef and offers no way to read, copy or free what it
 * points to.
 */
namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;

public class SWIGTYPE_p_boost__shared_ptrT_quarefen__powerpoint__Comment_t {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_boost__shared_ptrT_quarefen__powerpoint__Comment_t(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_boost__shared_ptrT_quarefen__powerpoint__Comment_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_boost__shared_ptrT_quarefen__powerpoint__Comment_t obj) {
    // A null wrapper yields a zero handle, so callers can pass null where a native pointer is
    // expected.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
