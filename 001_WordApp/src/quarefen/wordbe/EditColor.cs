namespace quarefen.wordbe {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// SWIG proxy of the engine's edit colour, which TableBorder reads and sets; only the members its callers use.
/// </summary>
public class EditColor : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public EditColor(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(EditColor obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~EditColor() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          WordBEDotNetPINVOKE.delete_EditColor(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }
}

}
