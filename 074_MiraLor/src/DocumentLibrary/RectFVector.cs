namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// The engine's std::vector<RectF>, as SWIG wraps it: only the members that its callers use.
/// </summary>
public class RectFVector : IDisposable, System.Collections.Generic.IEnumerable<RectF> {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public RectFVector(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(RectFVector obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~RectFVector() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          CommonDotNetBEPINVOKE.delete_RectFVector(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }
  public RectFVector() : this(CommonDotNetBEPINVOKE.new_RectFVector(), true) {
  }

  public int Count {
    get {
      return (int)size();
    }
  }

  public RectF this[int index] {
    get {
      return getitem(index);
    }
  }

  public System.Collections.Generic.IEnumerator<RectF> GetEnumerator() {
    for (int i = 0; i < Count; i++) {
      yield return this[i];
    }
  }

  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
    return GetEnumerator();
  }

  public uint size() {
    uint ret = CommonDotNetBEPINVOKE.RectFVector_size(swigCPtr);
    return ret;
  }

  private RectF getitem(int index) {
    RectF ret = new RectF(CommonDotNetBEPINVOKE.RectFVector_getitem(swigCPtr, index), false);
    return ret;
  }
}

}
