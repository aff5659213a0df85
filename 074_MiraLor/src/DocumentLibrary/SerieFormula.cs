namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// The engine's formula of a chart series part (its name, values or categories): only the members that its callers use.
/// </summary>
public class SerieFormula : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public SerieFormula(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public SerieFormula() : this(CommonDotNetBEPINVOKE.new_SerieFormula(), true) {
  }

  public string getValue() {
    string ret = CommonDotNetBEPINVOKE.SerieFormula_getValue(swigCPtr);
    return ret;
  }

  public static SerieFormula makeLiteral(string value) {
    IntPtr cPtr = CommonDotNetBEPINVOKE.SerieFormula_makeLiteral(value);
    SerieFormula ret = (cPtr == IntPtr.Zero) ? null : new SerieFormula(cPtr, true);
    return ret;
  }

  public static SerieFormula makeFormula(string value) {
    IntPtr cPtr = CommonDotNetBEPINVOKE.SerieFormula_makeFormula(value);
    SerieFormula ret = (cPtr == IntPtr.Zero) ? null : new SerieFormula(cPtr, true);
    return ret;
  }

  public static HandleRef getCPtr(SerieFormula obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~SerieFormula() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          CommonDotNetBEPINVOKE.delete_SerieFormula(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }
}

}
