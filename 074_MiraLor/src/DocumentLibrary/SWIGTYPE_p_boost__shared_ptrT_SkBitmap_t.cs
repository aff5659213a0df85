/*
 * Wraps a pointer handed over by native code without reading or freeing it.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class SWIGTYPE_p_boost__shared_ptrT_SkBitmap_t {
  private HandleRef swigCPtr;

  /// <summary>
  /// The HandleRef names this object as its wrapper, which keeps the object reachable during a
  /// platform invoke call that receives the handle.
  /// </summary>
  public SWIGTYPE_p_boost__shared_ptrT_SkBitmap_t(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_boost__shared_ptrT_SkBitmap_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_boost__shared_ptrT_SkBitmap_t obj) {
    if (obj != null) return obj.swigCPtr;
    return new HandleRef(null, IntPtr.Zero);
  }
}
}
