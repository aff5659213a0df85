/*
 * Stores a native pointer in a HandleRef so it can be given back to native calls unchanged.
 */
using System;
using System.Runtime.InteropServices;

namespace quarefen.wordbe
{

public class SWIGTYPE_p_quarefen__shapes__Shape {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_quarefen__shapes__Shape(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_quarefen__shapes__Shape() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  /// <summary>
  /// Callers may pass null; the result is then a zero pointer.
  /// </summary>
  public static HandleRef getCPtr(SWIGTYPE_p_quarefen__shapes__Shape obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
