/*
 * A view over a shape annotation. It gives a 10-unit inset and exposes the interior fill as a
 * nullable WPF color.
 */
using PDF;

namespace PDF.Controls.Annotations {
  public class ShapeAnnotationView : MarkupAnnotationView {
    public ShapeAnnotationView() {
      AnnotationInset = 10;
    }

    PDF.ShapeAnnotation ShapeAnnotation => (PDF.ShapeAnnotation)Annotation;

    public System.Windows.Media.Color? InteriorColor {
      get => ShapeAnnotation.InteriorColor is PDF.Rgb color ? System.Windows.Media.Color.FromRgb(color.R, color.G, color.B) : null;
      set {
        // A null value removes the interior fill. A given color keeps only its R, G and B.
        if (value is System.Windows.Media.Color color)
          ShapeAnnotation.InteriorColor = new PDF.Rgb(color.R, color.G, color.B);
        else
          ShapeAnnotation.InteriorColor = null;
        InvalidateContent();
      }
    }
  }
}
