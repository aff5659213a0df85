/*
 * Wraps a native record of a paragraph-property change: a start index, a count and the paragraph
 * properties, read and written through CommonDotNetBEPINVOKE. Objects built by the constructors
 * here own their native memory and free it once on Dispose. Wrappers built from an existing
 * pointer own it only when cMemoryOwn is true.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary {

public class ParagraphPropertyChangeInfo : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;
  
  public ParagraphPropertyChangeInfo(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }
  
  public static HandleRef getCPtr(ParagraphPropertyChangeInfo obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
  
  ~ParagraphPropertyChangeInfo() {
    Dispose();
  }
  
  public virtual void Dispose() {
    lock(this) {
      // A zero handle means the object is already disposed, so a second Dispose does nothing.
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          CommonDotNetBEPINVOKE.delete_ParagraphPropertyChangeInfo(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      // After disposal the finalizer is suppressed so it does not run Dispose again.
      GC.SuppressFinalize(this);
    }
  }
  
  public ParagraphPropertyChangeInfo() : this(CommonDotNetBEPINVOKE.new_ParagraphPropertyChangeInfo__SWIG_0(), true) {
  }
  
  /// <summary>
  /// The properties go through getCPtr, so null properties reach native code as a zero pointer.
  /// </summary>
  public ParagraphPropertyChangeInfo(int startIndex, int count, ParagraphProperties paragraphProperties) : this(CommonDotNetBEPINVOKE.new_ParagraphPropertyChangeInfo__SWIG_1(startIndex, count, ParagraphProperties.getCPtr(paragraphProperties)), true) {
    // Native errors are recorded as pending rather than thrown across the call; this check
    // rethrows them once the wrapper already owns the new object.
    if (CommonDotNetBEPINVOKE.SWIGPendingException.Pending) throw CommonDotNetBEPINVOKE.SWIGPendingException.Retrieve();
  }
  
  public int _startRtrIndex {
    set {
      CommonDotNetBEPINVOKE.ParagraphPropertyChangeInfo__startRtrIndex_set(swigCPtr, value);
    } 
    get {
      int ret = CommonDotNetBEPINVOKE.ParagraphPropertyChangeInfo__startRtrIndex_get(swigCPtr);
      return ret;
    } 
  }
  
  public int _rtrCount {
    set {
      CommonDotNetBEPINVOKE.ParagraphPropertyChangeInfo__rtrCount_set(swigCPtr, value);
    } 
    get {
      int ret = CommonDotNetBEPINVOKE.ParagraphPropertyChangeInfo__rtrCount_get(swigCPtr);
      return ret;
    } 
  }
  
  public ParagraphProperties _paragraphProperties {
    set {
      CommonDotNetBEPINVOKE.ParagraphPropertyChangeInfo__paragraphProperties_set(swigCPtr, ParagraphProperties.getCPtr(value));
    } 
    get {
      IntPtr cPtr = CommonDotNetBEPINVOKE.ParagraphPropertyChangeInfo__paragraphProperties_get(swigCPtr);
      // A zero pointer becomes null; otherwise a non-owning wrapper is made and passed to
      // SwigKeepOwnerAlive with this object as owner.
      ParagraphProperties ret = (cPtr == IntPtr.Zero) ? null : new ParagraphProperties(cPtr, false);
      CommonDotNetBE.SwigKeepOwnerAlive(ret, this);
      return ret;
    } 
  }

}

}
