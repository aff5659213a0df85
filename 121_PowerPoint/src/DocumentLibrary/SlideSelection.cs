/*
 * Wraps a native slide selection. It can be built from one slide index, from an IntVector of
 * indexes, from a start index and an unsigned count, or as empty, and two constructors add a
 * betweenSlides flag. Every constructor and factory here returns a wrapper that owns its native
 * selection. Query methods read counts, indexes and flags back from native code, and the forEach
 * methods pass an opaque native function handle along with the selection.
 */
namespace DocumentLibrary {
using System;
using System.Runtime.InteropServices;

public class SlideSelection : global::System.IDisposable {
  private global::System.Runtime.InteropServices.HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public SlideSelection(global::System.IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new global::System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  /// <summary>
  /// A null selection becomes a zero handle, so a null argument reaches native code as a null
  /// pointer.
  /// </summary>
  public static global::System.Runtime.InteropServices.HandleRef getCPtr(SlideSelection obj) {
    return (obj == null) ? new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// The finalizer calls Dispose, so an owned selection is still deleted when a wrapper is never
  /// disposed.
  /// </summary>
  ~SlideSelection() {
    Dispose();
  }

  /// <summary>
  /// Deletes only when owned, then zeroes the handle so that repeated calls do nothing.
  /// </summary>
  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != global::System.IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          PowerPointMidPINVOKE.delete_SlideSelection(swigCPtr);
        }
        swigCPtr = new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero);
      }
      global::System.GC.SuppressFinalize(this);
    }
  }

  public static SlideSelection makeEmptySlideSelection() {
    SlideSelection ret = new SlideSelection(PowerPointMidPINVOKE.SlideSelection_makeEmptySlideSelection(), true);
    return ret;
  }

  /// <summary>
  /// count is unsigned, so a negative count cannot be passed from C#. startIdx is sent unchanged.
  /// </summary>
  public static SlideSelection makeSlideSelection(int startIdx, uint count) {
    SlideSelection ret = new SlideSelection(PowerPointMidPINVOKE.SlideSelection_makeSlideSelection(startIdx, count), true);
    return ret;
  }

  public SlideSelection(int slideIndex, bool betweenSlides) : this(PowerPointMidPINVOKE.new_SlideSelection__SWIG_0(slideIndex, betweenSlides), true) {
  }

  public SlideSelection(int slideIndex) : this(PowerPointMidPINVOKE.new_SlideSelection__SWIG_1(slideIndex), true) {
  }

  /// <summary>
  /// slideIndexes goes by handle, so a null IntVector arrives as a null pointer. Any error recorded
  /// by native code is rethrown after construction.
  /// </summary>
  public SlideSelection(IntVector slideIndexes, bool betweenSlides) : this(PowerPointMidPINVOKE.new_SlideSelection__SWIG_2(IntVector.getCPtr(slideIndexes), betweenSlides), true) {
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
  }

  public int getVisibleSlideIndex() {
    int ret = PowerPointMidPINVOKE.SlideSelection_getVisibleSlideIndex(swigCPtr);
    return ret;
  }

  public int getLastSlideIndex() {
    int ret = PowerPointMidPINVOKE.SlideSelection_getLastSlideIndex(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Returns the native unsigned count without narrowing it to int.
  /// </summary>
  public uint getSlidesCount() {
    uint ret = PowerPointMidPINVOKE.SlideSelection_getSlidesCount(swigCPtr);
    return ret;
  }

  /// <summary>
  /// The returned IntVector does not own its pointer, so disposing it frees nothing.
  /// </summary>
  public IntVector getSelectedSlideIndexes() {
    IntVector ret = new IntVector(PowerPointMidPINVOKE.SlideSelection_getSelectedSlideIndexes(swigCPtr), false);
    return ret;
  }

  /// <summary>
  /// Unlike getSelectedSlideIndexes, this IntVector owns its pointer and deletes it on Dispose.
  /// </summary>
  public IntVector getValidSlideIndexes() {
    IntVector ret = new IntVector(PowerPointMidPINVOKE.SlideSelection_getValidSlideIndexes(swigCPtr), true);
    return ret;
  }

  public bool isBetweenSlides() {
    bool ret = PowerPointMidPINVOKE.SlideSelection_isBetweenSlides(swigCPtr);
    return ret;
  }

  public bool isEmptySelection() {
    bool ret = PowerPointMidPINVOKE.SlideSelection_isEmptySelection(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Only the handle of f crosses to native code. Any error recorded during the call is rethrown
  /// afterwards, and the two sorted variants below behave the same way.
  /// </summary>
  public void forEachSlideIndex(SWIGTYPE_p_std__functionT_void_fintF_t f) {
    PowerPointMidPINVOKE.SlideSelection_forEachSlideIndex(swigCPtr, SWIGTYPE_p_std__functionT_void_fintF_t.getCPtr(f));
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
  }

  public void forEachSortedSlideIndex(SWIGTYPE_p_std__functionT_void_fintF_t f) {
    PowerPointMidPINVOKE.SlideSelection_forEachSortedSlideIndex(swigCPtr, SWIGTYPE_p_std__functionT_void_fintF_t.getCPtr(f));
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
  }

  public void forEachSortedReversedSlideIndex(SWIGTYPE_p_std__functionT_void_fintF_t f) {
    PowerPointMidPINVOKE.SlideSelection_forEachSortedReversedSlideIndex(swigCPtr, SWIGTYPE_p_std__functionT_void_fintF_t.getCPtr(f));
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
  }

}

}
