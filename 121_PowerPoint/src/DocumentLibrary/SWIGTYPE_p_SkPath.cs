/*
 * Opaque wrapper around a native pointer that native calls get back through getCPtr; it never
 * frees the pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {

public class SWIGTYPE_p_SkPath {
  private HandleRef swigCPtr;

  /// <summary>
  /// The second argument is ignored.
  /// </summary>
  internal SWIGTYPE_p_SkPath(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  protected SWIGTYPE_p_SkPath() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  internal static HandleRef getCPtr(SWIGTYPE_p_SkPath obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
