/*
 * Draws shape icons through a native painter that is constructed over an AutoShapes object. A
 * ShapeType is rendered either into a returned bitmap handle or into pixel memory the caller
 * supplies. The wrapper owns its native painter and frees it in Dispose or in the finalizer. It
 * then zeroes its handle so the release happens only once.
 */
namespace DocumentLibrary {

using System;
using System.Runtime.InteropServices;
using SWIGTYPE_p_quarefen__shapes__AutoShapes = quarefen.wordbe.SWIGTYPE_p_quarefen__shapes__AutoShapes;

public class ShapeIconPainter : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal ShapeIconPainter(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(ShapeIconPainter obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ShapeIconPainter() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          PowerPointMidPINVOKE.delete_ShapeIconPainter(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public ShapeIconPainter(SWIGTYPE_p_quarefen__shapes__AutoShapes autoShapesBuilder) : this(PowerPointMidPINVOKE.new_ShapeIconPainter(SWIGTYPE_p_quarefen__shapes__AutoShapes.getCPtr(autoShapesBuilder)), true) {
  }

  public SWIGTYPE_p_boost__shared_ptrT_SkBitmap_t createShapeImage(ShapeType type, SizeF imageSize, float displayScale) {
    // The ShapeType crosses the boundary as its int value; the result wrapper owns the returned
    // native bitmap handle.
    SWIGTYPE_p_boost__shared_ptrT_SkBitmap_t ret = new SWIGTYPE_p_boost__shared_ptrT_SkBitmap_t(PowerPointMidPINVOKE.ShapeIconPainter_createShapeImage(swigCPtr, (int)type, SizeF.getCPtr(imageSize), displayScale), true);
    if (PowerPointMidPINVOKE.SWIGPendingException.Pending) throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Writes the icon into caller-owned memory at pixels, sized by imageWidth and imageHeight;
  /// unlike createShapeImage, it checks no pending native exception afterwards.
  /// </summary>
  public void createShapeImageWin(ShapeType type, IntPtr pixels, int imageWidth, int imageHeight) {
    PowerPointMidPINVOKE.ShapeIconPainter_createShapeImageWin(swigCPtr, (int)type, pixels, imageWidth, imageHeight);
  }

}

}
