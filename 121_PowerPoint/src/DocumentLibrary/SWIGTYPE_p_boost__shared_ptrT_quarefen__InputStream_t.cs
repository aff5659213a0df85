/*
 * Opaque wrapper that only carries a native pointer for PowerPointMidPINVOKE calls. It has no
 * Dispose or finalizer, so it never releases the object behind that pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {

public class SWIGTYPE_p_boost__shared_ptrT_quarefen__InputStream_t {
  private HandleRef swigCPtr;

  internal SWIGTYPE_p_boost__shared_ptrT_quarefen__InputStream_t(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// Derived classes start with a zero handle, which native code sees as null.
  /// </summary>
  protected SWIGTYPE_p_boost__shared_ptrT_quarefen__InputStream_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  internal static HandleRef getCPtr(SWIGTYPE_p_boost__shared_ptrT_quarefen__InputStream_t obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
