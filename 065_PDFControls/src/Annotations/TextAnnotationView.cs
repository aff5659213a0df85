/*
 * A text annotation view whose icon comes from the "Text" category. It is named by the
 * annotation's Name, and renaming it redraws the view.
 */
namespace PDF.Controls.Annotations {
  public class TextAnnotationView : NamedAnnotationView {
    public TextAnnotationView()
      : base() {
    }

    public override string? IconCategory => "Text";

    public override string? IconName {
      get => (Annotation as PDF.TextAnnotation).Name;
      set {
        (Annotation as PDF.TextAnnotation).Name = value;
        InvalidateContent();
      }
    }
  }
}
