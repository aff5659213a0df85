namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// The engine's bitmap of a rendered preview: only the members that its callers use.
/// </summary>
public class SkBitmapWrapper : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public SkBitmapWrapper(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(SkBitmapWrapper obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~SkBitmapWrapper() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          CommonDotNetBEPINVOKE.delete_SkBitmapWrapper(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public int width() {
    int ret = CommonDotNetBEPINVOKE.SkBitmapWrapper_width(swigCPtr);
    return ret;
  }

  public int height() {
    int ret = CommonDotNetBEPINVOKE.SkBitmapWrapper_height(swigCPtr);
    return ret;
  }

  public IntPtr getPixels() {
    IntPtr ret = CommonDotNetBEPINVOKE.SkBitmapWrapper_getPixels(swigCPtr);
    return ret;
  }
}

}
