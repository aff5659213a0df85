/*
 * Wraps a native rectangle, made of an origin TwipsPoint and a TwipsSize, behind a HandleRef, with
 * the same ownership and disposal rules as those two classes. Its origin and size getters return
 * borrowing wrappers over pointers from the native getters, while its setters pass the given
 * wrapper's handle to the native side. Equality is the native comparison, and hashing reads all
 * four values back through those getters.
 */
namespace quarefen {
using System;
using System.Runtime.InteropServices;

[System.Diagnostics.DebuggerDisplay("origin = (x = {origin.x.Value}tw, y = {origin.y.Value}tw), size = (width = {size.width.Value}tw, height = {size.height.Value}tw)")]
public class TwipsRect : IDisposable, IEquatable<TwipsRect> {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public TwipsRect(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(TwipsRect obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~TwipsRect() {
    Dispose();
  }

  /// <summary>
  /// Only an owning wrapper deletes the native rectangle; one built with cMemoryOwn false just
  /// drops its handle.
  /// </summary>
  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          MeasureTypesPINVOKE.delete_TwipsRect(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public TwipsPoint origin {
    set {
      // A null value becomes a zero pointer through getCPtr.
      MeasureTypesPINVOKE.TwipsRect_origin_set(swigCPtr, TwipsPoint.getCPtr(value));
    } 
    get {
      IntPtr cPtr = MeasureTypesPINVOKE.TwipsRect_origin_get(swigCPtr);
      // The wrapper is built with cMemoryOwn false, so disposing the returned point never deletes
      // the native object it points to; a zero pointer from the native getter yields null.
      TwipsPoint ret = (cPtr == IntPtr.Zero) ? null : new TwipsPoint(cPtr, false);
      if (ret != null) DocumentLibrary.CommonDotNetBE.SwigKeepOwnerAlive(ret, this);
      return ret;
    } 
  }

  public TwipsSize size {
    set {
      MeasureTypesPINVOKE.TwipsRect_size_set(swigCPtr, TwipsSize.getCPtr(value));

    } 
    get {
      IntPtr cPtr = MeasureTypesPINVOKE.TwipsRect_size_get(swigCPtr);
      TwipsSize ret = (cPtr == IntPtr.Zero) ? null : new TwipsSize(cPtr, false);
      if (ret != null) DocumentLibrary.CommonDotNetBE.SwigKeepOwnerAlive(ret, this);
      return ret;
    } 
  }

  public TwipsRect() : this(MeasureTypesPINVOKE.new_TwipsRect__SWIG_0(), true) {
  }

  public TwipsRect(TwipsPoint o, TwipsSize s) : this(MeasureTypesPINVOKE.new_TwipsRect__SWIG_1(TwipsPoint.getCPtr(o), TwipsSize.getCPtr(s)), true) {
    if (MeasureTypesPINVOKE.SWIGPendingException.Pending) throw MeasureTypesPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Takes the raw Value of each Twips, in the order left, top, width, height.
  /// </summary>
  public TwipsRect(MeasureTypes.Twips left, MeasureTypes.Twips top, MeasureTypes.Twips width, MeasureTypes.Twips height) : this(MeasureTypesPINVOKE.new_TwipsRect__SWIG_2(left.Value, top.Value, width.Value, height.Value), true) {
  }

  public TwipsRect(TwipsRect arg0) : this(MeasureTypesPINVOKE.new_TwipsRect__SWIG_3(getCPtr(arg0)), true) {
    if (MeasureTypesPINVOKE.SWIGPendingException.Pending) throw MeasureTypesPINVOKE.SWIGPendingException.Retrieve();
  }

  private bool _Equals(TwipsRect other) {
    bool ret = MeasureTypesPINVOKE.TwipsRect__Equals(swigCPtr, TwipsRect.getCPtr(other));
    if (MeasureTypesPINVOKE.SWIGPendingException.Pending) throw MeasureTypesPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Two nulls are equal and one null is not; otherwise the native comparison decides.
  /// </summary>
  public static bool operator ==(TwipsRect a, TwipsRect b) {
    if ((object)a == null) {
      return (object)b == null;
    }
    return a.Equals(b);
  }

  public static bool operator !=(TwipsRect a, TwipsRect b) {
    return !(a == b);
  }

  public override bool Equals(object other) {
    TwipsRect o = other as TwipsRect;
    if ((object)o == null) {
      return false;
    }
    return this == o;
  }

  public bool Equals(TwipsRect other) {
    if ((object)other == null) {
      return false;
    }
    var that = (TwipsRect)other;
    return _Equals(that);
  }

  public override int GetHashCode() {
    // Each call reads origin twice and size twice, building four borrowing wrappers and making
    // eight native getter calls in total.
    return (origin.x.Value, origin.y.Value, size.width.Value, size.height.Value).GetHashCode();
  }
}
}
