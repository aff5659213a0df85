/*
 * Wraps a native editor of slide transition settings built over a PowerPointDocument, a SlideShow
 * and an undo stack handle. Getters return values, the selectionHas queries return bools, and
 * setters forward values without any processing on this side. Enums cross as int in both
 * directions, and times and durations cross as long with no scaling here. In the shown code, only
 * the constructor checks for a pending native exception.
 */
namespace DocumentLibrary {
using System;
using System.Runtime.InteropServices;

public class SlideTransitionEditor : global::System.IDisposable {
  private global::System.Runtime.InteropServices.HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public SlideTransitionEditor(global::System.IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new global::System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  /// <summary>
  /// A null editor becomes a zero handle.
  /// </summary>
  public static global::System.Runtime.InteropServices.HandleRef getCPtr(SlideTransitionEditor obj) {
    return (obj == null) ? new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// The finalizer calls Dispose, so an owned editor is still deleted if it is never disposed.
  /// </summary>
  ~SlideTransitionEditor() {
    Dispose();
  }

  /// <summary>
  /// Deletes the native editor only when owned, then zeroes the handle so that a second call does
  /// nothing.
  /// </summary>
  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != global::System.IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          PowerPointMidPINVOKE.delete_SlideTransitionEditor(swigCPtr);
        }
        swigCPtr = new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero);
      }
      global::System.GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// All three arguments are passed by handle, and a null argument becomes a null pointer. The
  /// native editor created here belongs to this wrapper.
  /// </summary>
  public SlideTransitionEditor(PowerPointDocument owner, SlideShow slideshow, SWIGTYPE_p_quarefen__powerpoint__UndoStack undoStack) : this(PowerPointMidPINVOKE.new_SlideTransitionEditor(PowerPointDocument.getCPtr(owner), SlideShow.getCPtr(slideshow), SWIGTYPE_p_quarefen__powerpoint__UndoStack.getCPtr(undoStack)), true) {
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
  }

  public bool selectionHasSameTransitionType() {
    bool ret = PowerPointMidPINVOKE.SlideTransitionEditor_selectionHasSameTransitionType(swigCPtr);
    return ret;
  }

  /// <summary>
  /// The native int is cast to TransitionType without validation, so an undefined value comes back
  /// as that raw number. getTransitionOption does the same for TransitionEffectOption.
  /// </summary>
  public TransitionType getTransitionType() {
    TransitionType ret = (TransitionType)PowerPointMidPINVOKE.SlideTransitionEditor_getTransitionType(swigCPtr);
    return ret;
  }

  /// <summary>
  /// The enum is sent as its int value, and no range check happens here.
  /// </summary>
  public void setTransitionType(TransitionType type) {
    PowerPointMidPINVOKE.SlideTransitionEditor_setTransitionType(swigCPtr, (int)type);
  }

  public TransitionEffectOption getTransitionOption() {
    TransitionEffectOption ret = (TransitionEffectOption)PowerPointMidPINVOKE.SlideTransitionEditor_getTransitionOption(swigCPtr);
    return ret;
  }

  public void setTransitionOption(TransitionEffectOption option) {
    PowerPointMidPINVOKE.SlideTransitionEditor_setTransitionOption(swigCPtr, (int)option);
  }

  public bool selectionHasAdvanceOnClick() {
    bool ret = PowerPointMidPINVOKE.SlideTransitionEditor_selectionHasAdvanceOnClick(swigCPtr);
    return ret;
  }

  public void setAdvanceOnClick(bool advanceOnClick) {
    PowerPointMidPINVOKE.SlideTransitionEditor_setAdvanceOnClick(swigCPtr, advanceOnClick);
  }

  public bool selectionHasAdvanceTime() {
    bool ret = PowerPointMidPINVOKE.SlideTransitionEditor_selectionHasAdvanceTime(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Neither setDefaultAdvanceTime nor removeAdvanceTime takes a value from the managed side. Each
  /// is a single native call on the handle.
  /// </summary>
  public void setDefaultAdvanceTime() {
    PowerPointMidPINVOKE.SlideTransitionEditor_setDefaultAdvanceTime(swigCPtr);
  }

  public void removeAdvanceTime() {
    PowerPointMidPINVOKE.SlideTransitionEditor_removeAdvanceTime(swigCPtr);
  }

  public bool selectionHasSameAdvanceTime() {
    bool ret = PowerPointMidPINVOKE.SlideTransitionEditor_selectionHasSameAdvanceTime(swigCPtr);
    return ret;
  }

  /// <summary>
  /// The long comes back unchanged. Its unit is whatever the native side uses, and no conversion
  /// happens here.
  /// </summary>
  public long getAdvanceTime() {
    long ret = PowerPointMidPINVOKE.SlideTransitionEditor_getAdvanceTime(swigCPtr);
    return ret;
  }

  public void setAdvanceTime(long advanceTime) {
    PowerPointMidPINVOKE.SlideTransitionEditor_setAdvanceTime(swigCPtr, advanceTime);
  }

  public bool selectionHasSameAnimationDuration() {
    bool ret = PowerPointMidPINVOKE.SlideTransitionEditor_selectionHasSameAnimationDuration(swigCPtr);
    return ret;
  }

  public long getTransitionAnimationDuration() {
    long ret = PowerPointMidPINVOKE.SlideTransitionEditor_getTransitionAnimationDuration(swigCPtr);
    return ret;
  }

  /// <summary>
  /// The duration is passed straight through as a long, with no range or sign check here.
  /// </summary>
  public void setTransitionAnimationDuration(long duration) {
    PowerPointMidPINVOKE.SlideTransitionEditor_setTransitionAnimationDuration(swigCPtr, duration);
  }

  public bool canApplyToAll() {
    bool ret = PowerPointMidPINVOKE.SlideTransitionEditor_canApplyToAll(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Does not call canApplyToAll itself, so a caller who needs that check has to make it first.
  /// </summary>
  public bool applyTransitionToAllSlides() {
    bool ret = PowerPointMidPINVOKE.SlideTransitionEditor_applyTransitionToAllSlides(swigCPtr);
    return ret;
  }

}

}
