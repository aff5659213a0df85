/*
 * Pairs a start and an end TextCursorPosition inside a native selection object, created either
 * with defaults or from two given positions. The wrapper owns and frees its own native object. The
 * cursor wrappers it returns do not own theirs.
 */
namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;

public class TextSelectionRange : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal TextSelectionRange(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(TextSelectionRange obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~TextSelectionRange() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          PowerPointMidPINVOKE.delete_TextSelectionRange(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public TextSelectionRange() : this(PowerPointMidPINVOKE.new_TextSelectionRange__SWIG_0(), true) {
  }

  /// <summary>
  /// Both cursors are passed as handles, with a null cursor becoming a zero pointer; native errors
  /// are rethrown after construction.
  /// </summary>
  public TextSelectionRange(TextCursorPosition start, TextCursorPosition end) : this(PowerPointMidPINVOKE.new_TextSelectionRange__SWIG_1(TextCursorPosition.getCPtr(start), TextCursorPosition.getCPtr(end)), true) {
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
  }

  public TextCursorPosition getStartCursor() {
    // Created with ownership false, so disposing or finalizing this cursor never deletes the
    // native object it points to.
    TextCursorPosition ret = new TextCursorPosition(PowerPointMidPINVOKE.TextSelectionRange_getStartCursor(swigCPtr), false);
    return ret;
  }

  public TextCursorPosition getEndCursor() {
    TextCursorPosition ret = new TextCursorPosition(PowerPointMidPINVOKE.TextSelectionRange_getEndCursor(swigCPtr), false);
    return ret;
  }

  public bool isEmpty() {
    bool ret = PowerPointMidPINVOKE.TextSelectionRange_isEmpty(swigCPtr);
    return ret;
  }

}

}
