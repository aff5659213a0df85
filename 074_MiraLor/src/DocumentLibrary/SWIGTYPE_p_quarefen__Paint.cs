/*
 * Holds a native pointer in a HandleRef and returns it through getCPtr, substituting IntPtr.Zero
 * with no wrapper object when the argument is null.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class SWIGTYPE_p_quarefen__Paint {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_quarefen__Paint(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_quarefen__Paint() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_quarefen__Paint obj) {
    if (obj != null) return obj.swigCPtr;
    return new HandleRef(null, IntPtr.Zero);
  }
}
}
