/*
 * Opaque handle type for a native pointer that the managed side passes along but never
 * dereferences.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class SWIGTYPE_p_boost__shared_ptrT_quarefen__awt__ImageSource_t {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_boost__shared_ptrT_quarefen__awt__ImageSource_t(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_boost__shared_ptrT_quarefen__awt__ImageSource_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  /// <summary>
  /// A null argument yields a HandleRef to IntPtr.Zero, so native code gets a null pointer instead
  /// of the caller hitting a NullReferenceException.
  /// </summary>
  public static HandleRef getCPtr(SWIGTYPE_p_boost__shared_ptrT_quarefen__awt__ImageSource_t obj) {
    if (obj != null) return obj.swigCPtr;
    return new HandleRef(null, IntPtr.Zero);
  }
}
}
