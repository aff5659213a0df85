/*
 * Holds a native pointer as an opaque handle with no ownership or cleanup; getCPtr hands it to
 * native calls and yields zero for null or parameterless instances.
 */
namespace quarefen.wordbe {

using System;
using System.Runtime.InteropServices;

public class SWIGTYPE_p_quarefen__IEditableTextDocument {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_quarefen__IEditableTextDocument(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_quarefen__IEditableTextDocument() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_quarefen__IEditableTextDocument obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
