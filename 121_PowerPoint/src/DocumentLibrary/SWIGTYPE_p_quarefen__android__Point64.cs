/*
 * Keeps a native address inside a HandleRef with this object as its wrapper, which keeps the
 * object reachable during interop calls; nothing here frees the pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class SWIGTYPE_p_quarefen__android__Point64 {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_quarefen__android__Point64(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_quarefen__android__Point64() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_quarefen__android__Point64 obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}
}
