/*
 * Wraps a native point of two Twips coordinates behind a HandleRef and forwards construction,
 * field access and comparison to MeasureTypesPINVOKE. Public constructors create owning wrappers,
 * while a wrapper built with cMemoryOwn false, as TwipsRect.origin builds it, only borrows the
 * native object and never deletes it.
 */
namespace quarefen {
using System;
using System.Runtime.InteropServices;

[System.Diagnostics.DebuggerDisplay("x = {x.Value}tw, y = {y.Value}tw")]
public class TwipsPoint : IDisposable, IEquatable<TwipsPoint> {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public TwipsPoint(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(TwipsPoint obj) {
    // A null wrapper maps to a zero pointer, so native calls receive a null point instead of
    // failing here.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~TwipsPoint() {
    Dispose();
  }

  /// <summary>
  /// Clearing swigCMemOwn before the delete and zeroing the handle after it make any later Dispose
  /// delete nothing.
  /// </summary>
  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          MeasureTypesPINVOKE.delete_TwipsPoint(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public MeasureTypes.Twips x {
    set {
      MeasureTypesPINVOKE.TwipsPoint_x_set(swigCPtr, ref value);      
    } 
    get {
      IntPtr cPtr = MeasureTypesPINVOKE.TwipsPoint_x_get(swigCPtr);
      // PtrToStructure copies the pointed-to data into a new Twips, so changing the returned value
      // leaves this point unchanged; assign x to change it.
      MeasureTypes.Twips ret = (MeasureTypes.Twips) Marshal.PtrToStructure(cPtr, typeof(MeasureTypes.Twips));
      return ret;
    } 
  }

  public MeasureTypes.Twips y {
    set {
      MeasureTypesPINVOKE.TwipsPoint_y_set(swigCPtr, ref value);      
    } 
    get {
      IntPtr cPtr = MeasureTypesPINVOKE.TwipsPoint_y_get(swigCPtr);
      MeasureTypes.Twips ret = (MeasureTypes.Twips) Marshal.PtrToStructure(cPtr, typeof(MeasureTypes.Twips));
      return ret;
    } 
  }

  public TwipsPoint(MeasureTypes.Twips _x, MeasureTypes.Twips _y) : this(MeasureTypesPINVOKE.new_TwipsPoint__SWIG_0(_x.Value, _y.Value), true) {
  }

  public TwipsPoint() : this(MeasureTypesPINVOKE.new_TwipsPoint__SWIG_1(), true) {
  }

  public TwipsPoint(TwipsPoint arg0) : this(MeasureTypesPINVOKE.new_TwipsPoint__SWIG_2(getCPtr(arg0)), true) {
    if (MeasureTypesPINVOKE.SWIGPendingException.Pending) throw MeasureTypesPINVOKE.SWIGPendingException.Retrieve();
  }

  private bool _Equals(TwipsPoint other) {
    bool ret = MeasureTypesPINVOKE.TwipsPoint__Equals(swigCPtr, TwipsPoint.getCPtr(other));
    if (MeasureTypesPINVOKE.SWIGPendingException.Pending) throw MeasureTypesPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Two nulls are equal and one null is unequal; otherwise equality is the native comparison
  /// reached through Equals(TwipsPoint), not reference identity.
  /// </summary>
  public static bool operator ==(TwipsPoint a, TwipsPoint b) {
    if ((object)a == null) {
      return (object)b == null;
    }
    return a.Equals(b);
  }

  public static bool operator !=(TwipsPoint a, TwipsPoint b) {
    return !(a == b);
  }

  public override bool Equals(object other) {
    TwipsPoint o = other as TwipsPoint;
    if ((object)o == null) {
      return false;
    }
    return this == o;
  }

  public bool Equals(TwipsPoint other) {
    if ((object)other == null) {
      return false;
    }
    var that = (TwipsPoint)other;
    return _Equals(that);
  }

  public override int GetHashCode() {
    // Both coordinates are read back natively on each call, so the hash changes when x or y is
    // set.
    return (x.Value, y.Value).GetHashCode();
  }
}
}
