namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// The engine's std::vector<ChartElementInformation>, as SWIG wraps it: only the members that its callers use.
/// </summary>
public class SelectableElementsInformationVector : IDisposable, System.Collections.Generic.IEnumerable<ChartElementInformation> {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public SelectableElementsInformationVector(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(SelectableElementsInformationVector obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~SelectableElementsInformationVector() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          CommonDotNetBEPINVOKE.delete_SelectableElementsInformationVector(swigCPtr);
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

  public ChartElementInformation this[int index] {
    get {
      return getitem(index);
    }
  }

  public System.Collections.Generic.IEnumerator<ChartElementInformation> GetEnumerator() {
    for (int i = 0; i < Count; i++) {
      yield return this[i];
    }
  }

  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
    return GetEnumerator();
  }

  public uint size() {
    uint ret = CommonDotNetBEPINVOKE.SelectableElementsInformationVector_size(swigCPtr);
    return ret;
  }

  private ChartElementInformation getitem(int index) {
    ChartElementInformation ret = new ChartElementInformation(CommonDotNetBEPINVOKE.SelectableElementsInformationVector_getitem(swigCPtr, index), false);
    return ret;
  }
}

}
