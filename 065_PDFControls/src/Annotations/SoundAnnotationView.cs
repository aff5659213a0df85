/*
 * A sound annotation view whose icon comes from the "Sound" category. It is named by the
 * annotation's Name, and renaming it redraws the view.
 */
namespace PDF.Controls.Annotations {
  public class SoundAnnotationView : NamedAnnotationView {
    public SoundAnnotationView()
      : base() {
    }

    public override string? IconCategory => "Sound";

    public override string? IconName {
      get => (Annotation as PDF.SoundAnnotation).Name;
      set {
        (Annotation as PDF.SoundAnnotation).Name = value;
        InvalidateContent();
      }
    }
  }
}
