namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// The engine's std::pair<DrawMLColor, float> (a gradient stop's colour and its position), as SWIG wraps it: only the
/// members that its callers use.
/// </summary>
public class DrawMLFloatPair : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public DrawMLFloatPair(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(DrawMLFloatPair obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~DrawMLFloatPair() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          CommonDotNetBEPINVOKE.delete_DrawMLFloatPair(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public DrawMLColor first {
    get {
      IntPtr cPtr = CommonDotNetBEPINVOKE.DrawMLFloatPair_first_get(swigCPtr);
      DrawMLColor ret = (cPtr == IntPtr.Zero) ? null : new DrawMLColor(cPtr, false);
      return ret;
    }
  }

  public float second {
    get {
      float ret = CommonDotNetBEPINVOKE.DrawMLFloatPair_second_get(swigCPtr);
      return ret;
    }
  }
}

}
