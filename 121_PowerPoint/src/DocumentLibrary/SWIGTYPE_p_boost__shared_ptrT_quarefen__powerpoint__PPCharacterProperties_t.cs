/*
 * Opaque carrier for a native pointer. Native calls read it back through getCPtr. Nothing here
 * frees the pointed-to object, so freeing it is left to whatever native code allocated it.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {

public class SWIGTYPE_p_boost__shared_ptrT_quarefen__powerpoint__PPCharacterProperties_t {
  private HandleRef swigCPtr;

  internal SWIGTYPE_p_boost__shared_ptrT_quarefen__powerpoint__PPCharacterProperties_t(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  protected SWIGTYPE_p_boost__shared_ptrT_quarefen__powerpoint__PPCharacterProperties_t() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  /// <summary>
  /// Passing null yields a zero handle rather than throwing.
  /// </summary>
  internal static HandleRef getCPtr(SWIGTYPE_p_boost__shared_ptrT_quarefen__powerpoint__PPCharacterProperties_t obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
