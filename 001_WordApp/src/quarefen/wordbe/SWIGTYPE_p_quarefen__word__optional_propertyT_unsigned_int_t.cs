/*
 * Wraps an opaque native pointer that managed code only passes along; getCPtr hands it to native
 * calls.
 */
namespace quarefen.wordbe {

using System;
using System.Runtime.InteropServices;

public class SWIGTYPE_p_quarefen__word__optional_propertyT_unsigned_int_t {
  private HandleRef swigCPtr;

  internal SWIGTYPE_p_quarefen__word__optional_propertyT_unsigned_int_t(IntPtr cPtr, bool futureUse) {
    // Pairing the pointer with this wrapper keeps the wrapper from being collected while a native
    // call using the handle runs.
    swigCPtr = new HandleRef(this, cPtr);
  }

  protected SWIGTYPE_p_quarefen__word__optional_propertyT_unsigned_int_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  internal static HandleRef getCPtr(SWIGTYPE_p_quarefen__word__optional_propertyT_unsigned_int_t obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
