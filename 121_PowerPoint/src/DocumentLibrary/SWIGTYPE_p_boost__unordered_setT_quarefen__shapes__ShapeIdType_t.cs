/*
 * Stores a native pointer as an opaque HandleRef that only carries the pointer between native
 * calls.
 */
namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;

public class SWIGTYPE_p_boost__unordered_setT_quarefen__shapes__ShapeIdType_t {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_boost__unordered_setT_quarefen__shapes__ShapeIdType_t(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_boost__unordered_setT_quarefen__shapes__ShapeIdType_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  /// <summary>
  /// A null wrapper yields a zero pointer rather than throwing, so callers may pass null through.
  /// </summary>
  public static HandleRef getCPtr(SWIGTYPE_p_boost__unordered_setT_quarefen__shapes__ShapeIdType_t obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
