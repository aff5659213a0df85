using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {
public class SWIGTYPE_p_std__functionT_void_fintF_t {
  private HandleRef swigCPtr;

  /// <summary>
  /// The HandleRef holds this wrapper, keeping it reachable while native calls use the pointer.
  /// </summary>
  public SWIGTYPE_p_std__functionT_void_fintF_t(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_std__functionT_void_fintF_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_std__functionT_void_fintF_t obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}
}
