/*
 * Wraps a native numbering formatter reached through WordBEDotNetPINVOKE, holding its pointer and
 * deleting it at most once if this wrapper owns it. The static methods need no instance: they
 * convert between numbering strings and integers for a NumberingFormatProperty and report that
 * format's minimum and maximum values. Each passes the enum as an int and rethrows any exception
 * the native call left pending.
 */
namespace quarefen.wordbe {

using System;
using System.Runtime.InteropServices;

public class NumberingFormatter : IDisposable {
  private HandleRef swigCPtr;
  /// <summary>
  /// When true, this wrapper must delete the native object; Dispose clears it before deleting, so a
  /// second Dispose or the finalizer cannot delete twice.
  /// </summary>
  protected bool swigCMemOwn;

  public NumberingFormatter(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(NumberingFormatter obj) {
    // A null wrapper maps to a zero handle, so native calls can receive null.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~NumberingFormatter() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      // A zero handle means the wrapper was already disposed or never bound, so nothing is
      // released.
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          WordBEDotNetPINVOKE.delete_NumberingFormatter(swigCPtr);
        }
        // The handle is cleared even when not owned, so a later getCPtr yields zero.
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public static int getNumberingStringValue(string numbering, NumberingFormatProperty numberingFormat) {
    int ret = WordBEDotNetPINVOKE.NumberingFormatter_getNumberingStringValue(numbering, (int)numberingFormat);
    // The pending check must run right after the native call, before the result is used.
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static string getNumberingStringFromInteger(int number, NumberingFormatProperty numberingFormat) {
    string ret = WordBEDotNetPINVOKE.NumberingFormatter_getNumberingStringFromInteger(number, (int)numberingFormat);
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static int getMaximumValueForNumberingFormat(NumberingFormatProperty format) {
    int ret = WordBEDotNetPINVOKE.NumberingFormatter_getMaximumValueForNumberingFormat((int)format);
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static int getMinimumValueForNumberingFormat(NumberingFormatProperty format) {
    int ret = WordBEDotNetPINVOKE.NumberingFormatter_getMinimumValueForNumberingFormat((int)format);
    if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }
}

}
