/*
 * Passes a native pointer between managed callers and native calls unchanged; the wrapper neither
 * copies nor frees the pointed-to object.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {

public class SWIGTYPE_p_quarefen__drawml__SchemeColor {
  private HandleRef swigCPtr;

  /// <summary>
  /// The handle also references this wrapper, so the wrapper stays reachable during native calls.
  /// </summary>
  internal SWIGTYPE_p_quarefen__drawml__SchemeColor(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  protected SWIGTYPE_p_quarefen__drawml__SchemeColor() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  internal static HandleRef getCPtr(SWIGTYPE_p_quarefen__drawml__SchemeColor obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
