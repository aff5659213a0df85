/*
 * Keeps a native pointer in a HandleRef tied to this wrapper; getCPtr returns it, and returns a
 * zero-address handle when given null so native code receives a null pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class SWIGTYPE_p_quarefen__drawml__SchemeProvider {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_quarefen__drawml__SchemeProvider(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_quarefen__drawml__SchemeProvider() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_quarefen__drawml__SchemeProvider obj) {
    if (obj != null) return obj.swigCPtr;
    return new HandleRef(null, IntPtr.Zero);
  }
}
}
