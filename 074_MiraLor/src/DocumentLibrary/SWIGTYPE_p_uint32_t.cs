/*
 * Opaque wrapper storing a native address set at construction; getCPtr returns it as a HandleRef,
 * or IntPtr.Zero when passed null.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class SWIGTYPE_p_uint32_t {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_uint32_t(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_uint32_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_uint32_t obj) {
    if (obj != null) return obj.swigCPtr;
    return new HandleRef(null, IntPtr.Zero);
  }
}
}
