/*
 * Records one native address at construction and exposes it only via the static getCPtr, which
 * handles a null argument by returning a HandleRef to IntPtr.Zero.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class SWIGTYPE_p_quarefen__fonts__FontManager {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_quarefen__fonts__FontManager(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_quarefen__fonts__FontManager() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_quarefen__fonts__FontManager obj) {
    if (obj != null) return obj.swigCPtr;
    return new HandleRef(null, IntPtr.Zero);
  }
}
}
