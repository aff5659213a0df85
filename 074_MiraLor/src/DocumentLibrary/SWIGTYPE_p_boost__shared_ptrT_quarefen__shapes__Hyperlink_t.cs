/*
 * Built either from a native pointer or empty; an empty instance and a null reference both give
 * getCPtr a handle to IntPtr.Zero, so native code receives a null pointer in either case.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__Hyperlink_t {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__Hyperlink_t(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__Hyperlink_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_boost__shared_ptrT_quarefen__shapes__Hyperlink_t obj) {
    if (obj != null) return obj.swigCPtr;
    return new HandleRef(null, IntPtr.Zero);
  }
}
}
