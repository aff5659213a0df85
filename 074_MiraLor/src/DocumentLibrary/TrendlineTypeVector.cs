namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// The engine's std::vector<TrendlineType>, as SWIG wraps it: only the members that its callers use.
/// </summary>
public class TrendlineTypeVector : IDisposable, System.Collections.Generic.IEnumerable<TrendlineType> {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public TrendlineTypeVector(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(TrendlineTypeVector obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~TrendlineTypeVector() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          CommonDotNetBEPINVOKE.delete_TrendlineTypeVector(swigCPtr);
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

  public TrendlineType this[int index] {
    get {
      return getitem(index);
    }
  }

  public System.Collections.Generic.IEnumerator<TrendlineType> GetEnumerator() {
    for (int i = 0; i < Count; i++) {
      yield return this[i];
    }
  }

  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
    return GetEnumerator();
  }

  public bool Contains(TrendlineType value) {
    bool ret = CommonDotNetBEPINVOKE.TrendlineTypeVector_Contains(swigCPtr, (int)value);
    return ret;
  }

  public uint size() {
    uint ret = CommonDotNetBEPINVOKE.TrendlineTypeVector_size(swigCPtr);
    return ret;
  }

  private TrendlineType getitem(int index) {
    TrendlineType ret = (TrendlineType)CommonDotNetBEPINVOKE.TrendlineTypeVector_getitem(swigCPtr, index);
    return ret;
  }
}

}
