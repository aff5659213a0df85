/*
 * Wraps a native pointer without owning it, so it can be handed back to native calls. There is no
 * disposal, so the pointed-to data must stay alive elsewhere.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {

public class SWIGTYPE_p_std__vectorT_quarefen__powerpoint__TextPiece_t {
  private HandleRef swigCPtr;

  internal SWIGTYPE_p_std__vectorT_quarefen__powerpoint__TextPiece_t(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// Subclasses start with a zero handle.
  /// </summary>
  protected SWIGTYPE_p_std__vectorT_quarefen__powerpoint__TextPiece_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  internal static HandleRef getCPtr(SWIGTYPE_p_std__vectorT_quarefen__powerpoint__TextPiece_t obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
