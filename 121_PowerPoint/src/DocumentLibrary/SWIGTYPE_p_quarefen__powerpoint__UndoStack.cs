namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// The native undo stack of a presentation, as SWIG hands out a type it has no proxy for: it holds only the native
/// address; nothing here copies, owns or releases the object it points to.
/// </summary>
public class SWIGTYPE_p_quarefen__powerpoint__UndoStack {
  private HandleRef swigCPtr;

  public SWIGTYPE_p_quarefen__powerpoint__UndoStack(global::System.IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SWIGTYPE_p_quarefen__powerpoint__UndoStack() {
    swigCPtr = new HandleRef(null, global::System.IntPtr.Zero);
  }

  public static HandleRef getCPtr(SWIGTYPE_p_quarefen__powerpoint__UndoStack obj) {
    return (obj == null) ? new HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
  }
}

}
