namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// The engine's touch or pen input point (a position and, where the pen gives one, its pressure), handed to the ink editor: only the members that its callers use.
/// </summary>
public class TouchPoint : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public TouchPoint(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(TouchPoint obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~TouchPoint() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          CommonDotNetBEPINVOKE.delete_TouchPoint(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public TouchPoint(MSDPoint point, float force) : this(CommonDotNetBEPINVOKE.new_TouchPoint__SWIG_0(MSDPoint.getCPtr(point), force), true) {
  }

  public TouchPoint(MSDPoint point) : this(CommonDotNetBEPINVOKE.new_TouchPoint__SWIG_1(MSDPoint.getCPtr(point)), true) {
  }
}

}
