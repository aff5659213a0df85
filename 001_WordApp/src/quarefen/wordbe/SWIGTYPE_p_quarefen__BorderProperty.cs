using System;
using System.Runtime.InteropServices;

namespace quarefen.wordbe
{

/// <summary>
/// SWIG's opaque pointer to the engine's border property, which TableBorder's constructor takes.
/// </summary>
public class SWIGTYPE_p_quarefen__BorderProperty {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_quarefen__BorderProperty(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_quarefen__BorderProperty() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_quarefen__BorderProperty obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
