/*
 * Wraps a native record of a character-property change over a range, reading and writing its
 * start, end and properties through calls into CommonDotNetBEPINVOKE. The wrapper keeps a handle
 * to the native object and a flag saying whether it must delete it. Dispose, called directly or
 * from the finalizer, frees that object at most once and then clears the handle.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {

public class CharacterPropertyChangeInfo : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;
  
  public CharacterPropertyChangeInfo(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }
  
  public static HandleRef getCPtr(CharacterPropertyChangeInfo obj) {
    // A null wrapper yields a zero handle, so native calls receive a null pointer rather than the
    // call failing in .NET.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
  
  ~CharacterPropertyChangeInfo() {
    Dispose();
  }
  
  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          // The flag is cleared before the delete call, so a repeated Dispose cannot free the same
          // native object twice.
          swigCMemOwn = false;
          CommonDotNetBEPINVOKE.delete_CharacterPropertyChangeInfo(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }
  
  public CharacterPropertyChangeInfo() : this(CommonDotNetBEPINVOKE.new_CharacterPropertyChangeInfo(), true) {
  }
  
  public int _rangeStart {
    set {
      CommonDotNetBEPINVOKE.CharacterPropertyChangeInfo__rangeStart_set(swigCPtr, value);
    } 
    get {
      int ret = CommonDotNetBEPINVOKE.CharacterPropertyChangeInfo__rangeStart_get(swigCPtr);
      return ret;
    } 
  }
  
  public int _rangeEnd {
    set {
      CommonDotNetBEPINVOKE.CharacterPropertyChangeInfo__rangeEnd_set(swigCPtr, value);
    } 
    get {
      int ret = CommonDotNetBEPINVOKE.CharacterPropertyChangeInfo__rangeEnd_get(swigCPtr);
      return ret;
    } 
  }
  
  public CharacterProperties _characterProperties {
    set {
      CommonDotNetBEPINVOKE.CharacterPropertyChangeInfo__characterProperties_set(swigCPtr, CharacterProperties.getCPtr(value));
    } 
    get {
      IntPtr cPtr = CommonDotNetBEPINVOKE.CharacterPropertyChangeInfo__characterProperties_get(swigCPtr);
      // The returned wrapper does not own the native properties (false), so disposing it never
      // deletes memory this object still holds.
      CharacterProperties ret = (cPtr == IntPtr.Zero) ? null : new CharacterProperties(cPtr, false);
      CommonDotNetBE.SwigKeepOwnerAlive(ret, this);
      return ret;
    } 
  }

}

}
