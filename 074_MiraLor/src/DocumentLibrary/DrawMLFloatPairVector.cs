namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// The engine's std::vector<DrawMLFloatPair>, as SWIG wraps it: only the members that its callers use.
/// </summary>
public class DrawMLFloatPairVector : IDisposable, System.Collections.Generic.IEnumerable<DrawMLFloatPair> {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public DrawMLFloatPairVector(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(DrawMLFloatPairVector obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~DrawMLFloatPairVector() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          CommonDotNetBEPINVOKE.delete_DrawMLFloatPairVector(swigCPtr);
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

  public DrawMLFloatPair this[int index] {
    get {
      return getitem(index);
    }
  }

  public System.Collections.Generic.IEnumerator<DrawMLFloatPair> GetEnumerator() {
    for (int i = 0; i < Count; i++) {
      yield return this[i];
    }
  }

  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
    return GetEnumerator();
  }

  public uint size() {
    uint ret = CommonDotNetBEPINVOKE.DrawMLFloatPairVector_size(swigCPtr);
    return ret;
  }

  private DrawMLFloatPair getitem(int index) {
    DrawMLFloatPair ret = new DrawMLFloatPair(CommonDotNetBEPINVOKE.DrawMLFloatPairVector_getitem(swigCPtr, index), false);
    return ret;
  }
}

}
