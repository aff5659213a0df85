namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// The engine's std::vector<PointF>, as SWIG wraps it: only the members that its callers use.
/// </summary>
public class PointFVector : IDisposable, System.Collections.Generic.IEnumerable<PointF> {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public PointFVector(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(PointFVector obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~PointFVector() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          CommonDotNetBEPINVOKE.delete_PointFVector(swigCPtr);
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

  public PointF this[int index] {
    get {
      return getitem(index);
    }
  }

  public System.Collections.Generic.IEnumerator<PointF> GetEnumerator() {
    for (int i = 0; i < Count; i++) {
      yield return this[i];
    }
  }

  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
    return GetEnumerator();
  }

  public uint size() {
    uint ret = CommonDotNetBEPINVOKE.PointFVector_size(swigCPtr);
    return ret;
  }

  private PointF getitem(int index) {
    PointF ret = new PointF(CommonDotNetBEPINVOKE.PointFVector_getitem(swigCPtr, index), true);
    return ret;
  }
}

}
