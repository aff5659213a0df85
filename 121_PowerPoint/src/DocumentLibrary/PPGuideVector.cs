/*
 * Presents a native vector of PPGuide as a .NET collection: count, capacity, indexer, copy,
 * enumeration and range operations all forward to native calls on swigCPtr. Elements come back in
 * two ways. The indexer and the enumerator return wrappers that do not own the element, while
 * CopyTo fills the array with wrappers that own their pointers and free them on Dispose. Add,
 * Insert and setitem pass each guide by its handle. The nested enumerator records Count when it is
 * created and stops as soon as the size differs.
 */
namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;

public class PPGuideVector : global::System.IDisposable, global::System.Collections.IEnumerable, global::System.Collections.Generic.IEnumerable<PPGuide>
{
  private global::System.Runtime.InteropServices.HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public PPGuideVector(global::System.IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new global::System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  public static global::System.Runtime.InteropServices.HandleRef getCPtr(PPGuideVector obj) {
    return (obj == null) ? new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
  }

  ~PPGuideVector() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != global::System.IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          PowerPointMidPINVOKE.delete_PPGuideVector(swigCPtr);
        }
        swigCPtr = new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero);
      }
      global::System.GC.SuppressFinalize(this);
    }
  }

    /// <summary>
    /// Builds on an empty native vector and then adds the items in order. foreach casts each item
    /// to PPGuide, so a non-PPGuide item throws InvalidCastException after the earlier items were
    /// already added.
    /// </summary>
    public PPGuideVector(System.Collections.ICollection c) : this() {
      if (c == null)
        throw new System.ArgumentNullException("c");
      foreach (PPGuide element in c) {
        this.Add(element);
      }
    }

    public bool IsFixedSize {
      get {
        return false;
      }
    }

    public bool IsReadOnly {
      get {
        return false;
      }
    }

    /// <summary>
    /// Get returns a wrapper that does not own the element, so disposing it frees nothing. Set
    /// passes value by handle through setitem.
    /// </summary>
    public PPGuide this[int index]  {
      get {
        return getitem(index);
      }
      set {
        setitem(index, value);
      }
    }

    /// <summary>
    /// Reading narrows the native unsigned capacity to int. Setting a value below the current count
    /// throws: with 5 guides, Capacity = 3 throws ArgumentOutOfRangeException, while Capacity = 10
    /// calls reserve(10).
    /// </summary>
    public int Capacity {
      get {
        return (int)capacity();
      }
      set {
        if (value < size())
          throw new System.ArgumentOutOfRangeException("Capacity");
        reserve((uint)value);
      }
    }

    /// <summary>
    /// Narrows the native unsigned size to int. Capacity, CopyTo and the enumerator all rely on
    /// this value.
    /// </summary>
    public int Count {
      get {
        return (int)size();
      }
    }

    public bool IsSynchronized {
      get {
        return false;
      }
    }

    /// <summary>
    /// Copies the whole vector from element 0 into the array, starting at slot 0.
    /// </summary>
    public void CopyTo(PPGuide[] array)
    {
      CopyTo(0, array, 0, this.Count);
    }

    public void CopyTo(PPGuide[] array, int arrayIndex)
    {
      CopyTo(0, array, arrayIndex, this.Count);
    }

    /// <summary>
    /// Every argument is checked before any element is copied, so a rejected call leaves the array
    /// untouched. For example, with Count 4, index 2 and count 3 give 5 &gt; 4, which throws
    /// ArgumentException. Each filled slot receives an owning wrapper from getitemcopy.
    /// </summary>
    public void CopyTo(int index, PPGuide[] array, int arrayIndex, int count)
    {
      if (array == null)
        throw new System.ArgumentNullException("array");
      if (index < 0)
        throw new System.ArgumentOutOfRangeException("index", "Value is less than zero");
      if (arrayIndex < 0)
        throw new System.ArgumentOutOfRangeException("arrayIndex", "Value is less than zero");
      if (count < 0)
        throw new System.ArgumentOutOfRangeException("count", "Value is less than zero");
      if (array.Rank > 1)
        throw new System.ArgumentException("Multi dimensional array.", "array");
      if (index+count > this.Count || arrayIndex+count > array.Length)
        throw new System.ArgumentException("Number of elements to copy is too large.");
      for (int i = 0; i < count; i++)
        array.SetValue(getitemcopy(index+i), arrayIndex+i);
    }

    System.Collections.Generic.IEnumerator<PPGuide> global::System.Collections.Generic.IEnumerable<PPGuide>.GetEnumerator() {
      return new PPGuideVectorEnumerator(this);
    }

    System.Collections.IEnumerator global::System.Collections.IEnumerable.GetEnumerator() {
      return new PPGuideVectorEnumerator(this);
    }

    /// <summary>
    /// foreach on a PPGuideVector variable binds to this public method by pattern. The two explicit
    /// interface versions above serve callers that hold the vector as IEnumerable.
    /// </summary>
    public PPGuideVectorEnumerator GetEnumerator() {
      return new PPGuideVectorEnumerator(this);
    }

    // Type-safe enumerator
    /// Note that the IEnumerator documentation requires an InvalidOperationException to be thrown
    /// whenever the collection is modified. This has been done for changes in the size of the
    /// collection but not when one of the elements of the collection is modified as it is a bit
    /// tricky to detect unmanaged code that modifies the collection under our feet.
    public sealed class PPGuideVectorEnumerator : System.Collections.IEnumerator, System.Collections.Generic.IEnumerator<PPGuide>, System.IDisposable {
      /// <summary>
      /// The vector being walked. Every fetch goes through its indexer.
      /// </summary>
      private PPGuideVector collectionRef;
      /// <summary>
      /// Starts at -1 and advances only on a successful MoveNext, so it never exceeds currentSize -
      /// 1.
      /// </summary>
      private int currentIndex;
      /// <summary>
      /// The wrapper fetched by the last successful MoveNext. It is null before the first move and
      /// after any failed move, which is what makes Current throw in those states.
      /// </summary>
      private object currentObject;
      /// <summary>
      /// The Count taken at construction. MoveNext and Reset compare against it to detect a change
      /// in size.
      /// </summary>
      private int currentSize;

      public PPGuideVectorEnumerator(PPGuideVector collection) {
        collectionRef = collection;
        currentIndex = -1;
        currentObject = null;
        currentSize = collectionRef.Count;
      }

      // Type-safe iterator Current
      public PPGuide Current {
        // Checks run in this order: not started, past the end, then no current element. After
        // MoveNext returns false, currentObject is null, so Current throws instead of returning a
        // stale guide.
        get {
          if (currentIndex == -1)
            throw new System.InvalidOperationException("Enumeration not started.");
          if (currentIndex > currentSize - 1)
            throw new System.InvalidOperationException("Enumeration finished.");
          if (currentObject == null)
            throw new System.InvalidOperationException("Collection modified.");
          return (PPGuide)currentObject;
        }
      }

      // Type-unsafe IEnumerator.Current
      object System.Collections.IEnumerator.Current {
        get {
          return Current;
        }
      }

      /// <summary>
      /// With 3 guides, successful calls move the index to 0, 1 and 2, and the fourth call fails
      /// because 3 &lt; 3 is false. If a guide is added after index 0, the size becomes 4, which
      /// differs from 3, so the next call returns false even though items remain.
      /// </summary>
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

      /// <summary>
      /// The position is reset before the size check, so even when this throws, the enumerator is
      /// back before the first element.
      /// </summary>
      public void Reset() {
        currentIndex = -1;
        currentObject = null;
        if (collectionRef.Count != currentSize) {
          throw new System.InvalidOperationException("Collection modified.");
        }
      }
      
      /// <summary>
      /// Only clears the position. The enumerator owns no native object.
      /// </summary>
      public void Dispose() {
        currentIndex = -1;
        currentObject = null;
	}
    }

  public void Clear() {
    PowerPointMidPINVOKE.PPGuideVector_Clear(swigCPtr);
  }

  public void Add(PPGuide x) {
    PowerPointMidPINVOKE.PPGuideVector_Add(swigCPtr, PPGuide.getCPtr(x));
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Used by Count, by the Capacity setter's bound check, and therefore by CopyTo and the
  /// enumerator.
  /// </summary>
  private uint size() {
    uint ret = PowerPointMidPINVOKE.PPGuideVector_size(swigCPtr);
    return ret;
  }

  private uint capacity() {
    uint ret = PowerPointMidPINVOKE.PPGuideVector_capacity(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Reached only through the Capacity setter, after the count check has passed.
  /// </summary>
  private void reserve(uint n) {
    PowerPointMidPINVOKE.PPGuideVector_reserve(swigCPtr, n);
  }

  /// <summary>
  /// Creates an empty native vector owned by this wrapper. The ICollection constructor starts from
  /// it.
  /// </summary>
  public PPGuideVector() : this(PowerPointMidPINVOKE.new_PPGuideVector__SWIG_0(), true) {
  }

  /// <summary>
  /// other is passed by handle, and the resulting native vector belongs to the new wrapper.
  /// </summary>
  public PPGuideVector(PPGuideVector other) : this(PowerPointMidPINVOKE.new_PPGuideVector__SWIG_1(PPGuideVector.getCPtr(other)), true) {
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
  }

  public PPGuideVector(int capacity) : this(PowerPointMidPINVOKE.new_PPGuideVector__SWIG_2(capacity), true) {
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The wrapper owns the returned pointer and deletes it on Dispose. CopyTo is the only caller.
  /// </summary>
  private PPGuide getitemcopy(int index) {
    PPGuide ret = new PPGuide(PowerPointMidPINVOKE.PPGuideVector_getitemcopy(swigCPtr, index), true);
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The wrapper does not own the pointer. The indexer, and therefore the enumerator, use this
  /// path.
  /// </summary>
  private PPGuide getitem(int index) {
    PPGuide ret = new PPGuide(PowerPointMidPINVOKE.PPGuideVector_getitem(swigCPtr, index), false);
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  private void setitem(int index, PPGuide val) {
    PowerPointMidPINVOKE.PPGuideVector_setitem(swigCPtr, index, PPGuide.getCPtr(val));
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
  }

  public void AddRange(PPGuideVector values) {
    PowerPointMidPINVOKE.PPGuideVector_AddRange(swigCPtr, PPGuideVector.getCPtr(values));
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
  }

  public PPGuideVector GetRange(int index, int count) {
    global::System.IntPtr cPtr = PowerPointMidPINVOKE.PPGuideVector_GetRange(swigCPtr, index, count);
    // A zero pointer from native code yields null instead of an empty wrapper. Any other pointer
    // becomes a vector owned by the returned wrapper. Repeat follows the same rule.
    PPGuideVector ret = (cPtr == global::System.IntPtr.Zero) ? null : new PPGuideVector(cPtr, true);
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void Insert(int index, PPGuide x) {
    PowerPointMidPINVOKE.PPGuideVector_Insert(swigCPtr, index, PPGuide.getCPtr(x));
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
  }

  public void InsertRange(int index, PPGuideVector values) {
    PowerPointMidPINVOKE.PPGuideVector_InsertRange(swigCPtr, index, PPGuideVector.getCPtr(values));
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
  }

  public void RemoveAt(int index) {
    PowerPointMidPINVOKE.PPGuideVector_RemoveAt(swigCPtr, index);
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
  }

  public void RemoveRange(int index, int count) {
    PowerPointMidPINVOKE.PPGuideVector_RemoveRange(swigCPtr, index, count);
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
  }

  public static PPGuideVector Repeat(PPGuide value, int count) {
    global::System.IntPtr cPtr = PowerPointMidPINVOKE.PPGuideVector_Repeat(PPGuide.getCPtr(value), count);
    PPGuideVector ret = (cPtr == global::System.IntPtr.Zero) ? null : new PPGuideVector(cPtr, true);
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void Reverse() {
    PowerPointMidPINVOKE.PPGuideVector_Reverse__SWIG_0(swigCPtr);
  }

  public void Reverse(int index, int count) {
    PowerPointMidPINVOKE.PPGuideVector_Reverse__SWIG_1(swigCPtr, index, count);
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
  }

  public void SetRange(int index, PPGuideVector values) {
    PowerPointMidPINVOKE.PPGuideVector_SetRange(swigCPtr, index, PPGuideVector.getCPtr(values));
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
  }

}

}
