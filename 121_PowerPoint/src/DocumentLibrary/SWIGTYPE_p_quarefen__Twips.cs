/*
 * Holds a native pointer as a HandleRef; getCPtr returns it, or zero for a null wrapper.
 */
namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;

public class SWIGTYPE_p_quarefen__Twips {
  /// <summary>
  /// Set once in a constructor and not changed afterwards.
  /// </summary>
  private HandleRef swigCPtr;

  public SWIGTYPE_p_quarefen__Twips(global::System.IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_quarefen__Twips() {
    swigCPtr = new HandleRef(null, global::System.IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_quarefen__Twips obj) {
    return (obj == null) ? new HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
  }
}

}
