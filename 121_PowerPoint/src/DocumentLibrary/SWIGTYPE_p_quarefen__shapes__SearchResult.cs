/*
 * Carries a native pointer that the managed side never inspects, storing the address in a
 * HandleRef and returning it through getCPtr.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class SWIGTYPE_p_quarefen__shapes__SearchResult {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_quarefen__shapes__SearchResult(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_quarefen__shapes__SearchResult() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_quarefen__shapes__SearchResult obj) {
    // A null wrapper maps to IntPtr.Zero, so the native side receives a null pointer.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}
}
