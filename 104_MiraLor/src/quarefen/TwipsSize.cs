/*
 * Wraps a native width-and-height pair of Twips behind a HandleRef and forwards construction,
 * field access and comparison to MeasureTypesPINVOKE. Public constructors create owning wrappers;
 * TwipsRect.size hands out borrowing ones built with cMemoryOwn false, which never delete the
 * native object.
 */
namespace quarefen {
using System;
using System.Runtime.InteropServices;

[System.Diagnostics.DebuggerDisplay("width = {width.Value}tw, height = {height.Value}tw")]
public class TwipsSize : IDisposable, IEquatable<TwipsSize> {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public TwipsSize(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// Null maps to a zero pointer; TwipsRect passes sizes to native calls through this.
  /// </summary>
  public static HandleRef getCPtr(TwipsSize obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~TwipsSize() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        // swigCMemOwn is cleared and the handle zeroed, so a repeated Dispose deletes nothing.
        if (swigCMemOwn) {
          swigCMemOwn = false;
          MeasureTypesPINVOKE.delete_TwipsSize(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public MeasureTypes.Twips width {
    set {
      MeasureTypesPINVOKE.TwipsSize_width_set(swigCPtr, ref value);      
    } 
    get {
      IntPtr cPtr = MeasureTypesPINVOKE.TwipsSize_width_get(swigCPtr);
      // The value is copied out of native memory by PtrToStructure; editing the copy does not
      // change this size, so assign width or height instead.
      MeasureTypes.Twips ret = (MeasureTypes.Twips) Marshal.PtrToStructure(cPtr, typeof(MeasureTypes.Twips));
      return ret;
    } 
  }

  public MeasureTypes.Twips height {
    set {
      MeasureTypesPINVOKE.TwipsSize_height_set(swigCPtr, ref value);      
    } 
    get {
      IntPtr cPtr = MeasureTypesPINVOKE.TwipsSize_height_get(swigCPtr);
      MeasureTypes.Twips ret = (MeasureTypes.Twips) Marshal.PtrToStructure(cPtr, typeof(MeasureTypes.Twips));
      return ret;
    } 
  }

  public TwipsSize(MeasureTypes.Twips _width, MeasureTypes.Twips _height) : this(MeasureTypesPINVOKE.new_TwipsSize__SWIG_0(_width.Value, _height.Value), true) {
  }

  public TwipsSize() : this(MeasureTypesPINVOKE.new_TwipsSize__SWIG_1(), true) {
  }

  /// <summary>
  /// If the native copy recorded an error, it is rethrown here as a managed exception.
  /// </summary>
  public TwipsSize(TwipsSize arg0) : this(MeasureTypesPINVOKE.new_TwipsSize__SWIG_2(getCPtr(arg0)), true) {
    if (MeasureTypesPINVOKE.SWIGPendingException.Pending) throw MeasureTypesPINVOKE.SWIGPendingException.Retrieve();
  }

  private bool _Equals(TwipsSize other) {
    bool ret = MeasureTypesPINVOKE.TwipsSize__Equals(swigCPtr, TwipsSize.getCPtr(other));
    if (MeasureTypesPINVOKE.SWIGPendingException.Pending) throw MeasureTypesPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static bool operator ==(TwipsSize a, TwipsSize b) {
    if ((object)a == null) {
      return (object)b == null;
    }
    return a.Equals(b);
  }

  public static bool operator !=(TwipsSize a, TwipsSize b) {
    return !(a == b);
  }

  public override bool Equals(object other) {
    TwipsSize o = other as TwipsSize;
    if ((object)o == null) {
      return false;
    }
    return this == o;
  }

  /// <summary>
  /// Non-null arguments go to _Equals, which compares the two native objects; Equals(object)
  /// returns false for a wrapper of another type before reaching here.
  /// </summary>
  public bool Equals(TwipsSize other) {
    if ((object)other == null) {
      return false;
    }
    var that = (TwipsSize)other;
    return _Equals(that);
  }

  public override int GetHashCode() {
    // Width and height are read natively on every call, so the hash follows the current values.
    return (width.Value, height.Value).GetHashCode();
  }
}
}
