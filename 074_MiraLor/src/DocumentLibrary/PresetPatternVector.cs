namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The engine's std::vector<PresetPattern>, as SWIG wraps it: only the members that its callers use.
/// </summary>
public class PresetPatternVector : IDisposable, System.Collections.Generic.IEnumerable<PresetPattern> {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public PresetPatternVector(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(PresetPatternVector obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~PresetPatternVector() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          CommonDotNetBEPINVOKE.delete_PresetPatternVector(swigCPtr);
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

  public PresetPattern this[int index] {
    get {
      return getitem(index);
    }
  }

  IEnumerator<PresetPattern> IEnumerable<PresetPattern>.GetEnumerator() {
    return new PresetPatternVectorEnumerator(this);
  }

  IEnumerator IEnumerable.GetEnumerator() {
    return new PresetPatternVectorEnumerator(this);
  }

  public PresetPatternVectorEnumerator GetEnumerator() {
    return new PresetPatternVectorEnumerator(this);
  }

  // Type-safe enumerator
  /// Note that the IEnumerator documentation requires an InvalidOperationException to be thrown
  /// whenever the collection is modified. This has been done for changes in the size of the
  /// collection but not when one of the elements of the collection is modified as it is a bit
  /// tricky to detect unmanaged code that modifies the collection under our feet.
  public sealed class PresetPatternVectorEnumerator : IEnumerator<PresetPattern> {
    private PresetPatternVector collectionRef;
    private int currentIndex;
    private object currentObject;
    private int currentSize;

    public PresetPatternVectorEnumerator(PresetPatternVector collection) {
      collectionRef = collection;
      currentIndex = -1;
      currentObject = null;
      currentSize = collectionRef.Count;
    }

    // Type-safe iterator Current
    public PresetPattern Current {
      get {
        if (currentIndex == -1)
          throw new InvalidOperationException("Enumeration not started.");
        if (currentIndex > currentSize - 1)
          throw new InvalidOperationException("Enumeration finished.");
        if (currentObject == null)
          throw new InvalidOperationException("Collection modified.");
        return (PresetPattern)currentObject;
      }
    }

    // Type-unsafe IEnumerator.Current
    object IEnumerator.Current {
      get {
        return Current;
      }
    }

    public bool MoveNext() {
      int size = collectionRef.Count;
      bool moveOkay = (currentIndex+1 < size) && (size == currentSize);
      if (moveOkay) {
        currentIndex++;
        currentObject = collectionRef[currentIndex];
      } else {
        currentObject = null;
      }
      return moveOkay;
    }

    public void Reset() {
      currentIndex = -1;
      currentObject = null;
      if (collectionRef.Count != currentSize) {
        throw new InvalidOperationException("Collection modified.");
      }
    }

    public void Dispose() {
        currentIndex = -1;
        currentObject = null;
    }
  }

  public uint size() {
    uint ret = CommonDotNetBEPINVOKE.PresetPatternVector_size(swigCPtr);
    return ret;
  }

  private PresetPattern getitem(int index) {
    PresetPattern ret = (PresetPattern)CommonDotNetBEPINVOKE.PresetPatternVector_getitem(swigCPtr, index);
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }
}

}
