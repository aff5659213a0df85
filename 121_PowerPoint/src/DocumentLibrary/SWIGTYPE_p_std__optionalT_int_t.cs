/*
 * Passes a native pointer between managed and unmanaged calls without exposing or interpreting it.
 */
namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;

public class SWIGTYPE_p_std__optionalT_int_t {
  private HandleRef swigCPtr;

  /// <summary>
  /// The HandleRef ties cPtr to this wrapper, which keeps the wrapper alive during a native call.
  /// </summary>
  public SWIGTYPE_p_std__optionalT_int_t(global::System.IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_std__optionalT_int_t() {
    swigCPtr = new HandleRef(null, global::System.IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_std__optionalT_int_t obj) {
    return (obj == null) ? new HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
  }
}

}
