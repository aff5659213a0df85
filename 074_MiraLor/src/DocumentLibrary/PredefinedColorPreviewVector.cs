namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// The engine's std::vector of predefined chart colour previews, as SWIG wraps it: only the members that its callers use.
/// </summary>
public class PredefinedColorPreviewVector : IDisposable, System.Collections.Generic.IEnumerable<PredefinedColorPreview> {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public PredefinedColorPreviewVector(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(PredefinedColorPreviewVector obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~PredefinedColorPreviewVector() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          CommonDotNetBEPINVOKE.delete_PredefinedColorPreviewVector(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }
  public int Count {
    get {
      return (int)size();
    }
  }

  public PredefinedColorPreview this[int index] {
    get {
      return getitem(index);
    }
  }

  public System.Collections.Generic.IEnumerator<PredefinedColorPreview> GetEnumerator() {
    for (int i = 0; i < Count; i++) {
      yield return this[i];
    }
  }

  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
    return GetEnumerator();
  }

  public uint size() {
    uint ret = CommonDotNetBEPINVOKE.PredefinedColorPreviewVector_size(swigCPtr);
    return ret;
  }

  private PredefinedColorPreview getitem(int index) {
    PredefinedColorPreview ret = new PredefinedColorPreview(CommonDotNetBEPINVOKE.PredefinedColorPreviewVector_getitem(swigCPtr, index), false);
    return ret;
  }
}

}
