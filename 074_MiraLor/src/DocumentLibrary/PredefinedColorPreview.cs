namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// The engine's preview of a predefined chart colour set, as SWIG wraps it: the set (_palette) and its accent colours (_colors); only the members that its callers use.
/// </summary>
public class PredefinedColorPreview : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public PredefinedColorPreview(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(PredefinedColorPreview obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~PredefinedColorPreview() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          CommonDotNetBEPINVOKE.delete_PredefinedColorPreview(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public PredefinedColor _palette {
    get {
      PredefinedColor ret = (PredefinedColor)CommonDotNetBEPINVOKE.PredefinedColorPreview__palette_get(swigCPtr);
      return ret;
    }
  }

  public ColorVector _colors {
    get {
      ColorVector ret = new ColorVector(CommonDotNetBEPINVOKE.PredefinedColorPreview__colors_get(swigCPtr), false);
      return ret;
    }
  }
}

}
