namespace quarefen.wordbe {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Managed wrapper over a native bookmark of the document (the items of the bookmarks list). swigCMemOwn decides
/// whether this wrapper deletes the native object.
/// </summary>
public class Bookmark : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public Bookmark(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(Bookmark obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~Bookmark() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          WordBEDotNetPINVOKE.delete_Bookmark(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }
}

}
