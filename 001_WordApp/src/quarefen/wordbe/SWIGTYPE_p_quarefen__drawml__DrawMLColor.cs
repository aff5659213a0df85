/*
 * Keeps a native pointer opaque, storing it only to hand it back through getCPtr.
 */
using System;
using System.Runtime.InteropServices;

namespace quarefen.wordbe
{

public class SWIGTYPE_p_quarefen__drawml__DrawMLColor {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_quarefen__drawml__DrawMLColor(IntPtr cPtr, bool futureUse) {
    // Using this as the wrapper keeps the object reachable while a native call uses the handle.
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_quarefen__drawml__DrawMLColor() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_quarefen__drawml__DrawMLColor obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
