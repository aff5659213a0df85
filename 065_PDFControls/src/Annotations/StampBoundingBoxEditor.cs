/*
 * A bounding-box editor for stamps. It makes corner drags keep the aspect ratio and stops Shift
 * from changing the drag flags.
 */
namespace PDF.Controls.Annotations {
  internal class StampBoundingBoxEditor : AnnotationBoundingBoxEditor {
    protected override bool ShouldShiftChangeDraggingFlags => false;

    public override DraggingFlags GetDraggingFlags(System.Windows.Point pt, System.Windows.Rect annotationBox, bool newAnnotation) {
      DraggingFlags result = base.GetDraggingFlags(pt, annotationBox, newAnnotation);
      // Only the four exact two-flag corner resizes get KeepAspectRatio, and only when the box has
      // a non-zero width and height, because otherwise there is no ratio to keep.
      switch (result) {
        case DraggingFlags.ResizeL | DraggingFlags.ResizeT:
        case DraggingFlags.ResizeR | DraggingFlags.ResizeT:
        case DraggingFlags.ResizeL | DraggingFlags.ResizeB:
        case DraggingFlags.ResizeR | DraggingFlags.ResizeB:
          if (annotationBox.Width != 0 && annotationBox.Height != 0)
            result |= DraggingFlags.KeepAspectRatio;
          break;
      }
      return result;
    }
  }
}
