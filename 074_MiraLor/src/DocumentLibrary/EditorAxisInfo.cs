namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// The engine's description of one chart axis as the chart editor hands it out: only the members that its callers use.
/// </summary>
public class EditorAxisInfo : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public EditorAxisInfo(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(EditorAxisInfo obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~EditorAxisInfo() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          CommonDotNetBEPINVOKE.delete_EditorAxisInfo(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public EditorAxisInfo.Pos _pos {
    get {
      EditorAxisInfo.Pos ret = (EditorAxisInfo.Pos)CommonDotNetBEPINVOKE.EditorAxisInfo__pos_get(swigCPtr);
      return ret;
    }
  }

  public EditorAxisInfo.Type _type {
    get {
      EditorAxisInfo.Type ret = (EditorAxisInfo.Type)CommonDotNetBEPINVOKE.EditorAxisInfo__type_get(swigCPtr);
      return ret;
    }
  }

  public bool _secondary {
    get {
      bool ret = CommonDotNetBEPINVOKE.EditorAxisInfo__secondary_get(swigCPtr);
      return ret;
    }
  }

  public enum Pos {
    BOTTOM,
    HORIZONTAL = BOTTOM,
    VERTICAL,
    DEPTH
  }

  public enum Type {
    VALUE_AXIS,
    VALUE = VALUE_AXIS
  }
}

}
