/*
 * A WPF view over a redaction annotation. It converts between WPF colors and the annotation's RGB
 * values, and it toggles bold and italic through the annotation's default text style. Every setter
 * and toggle redraws the view with InvalidateContent.
 */
using PDF;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;

namespace PDF.Controls.Annotations {
  public class RedactAnnotationView : MarkupAnnotationView {
    public RedactAnnotationView()
      : base() {
      CommandBindings.Add(new CommandBinding(EditingCommands.ToggleBold, OnToggleBold));
      CommandBindings.Add(new CommandBinding(EditingCommands.ToggleItalic, OnToggleItalic));
    }

    public RedactAnnotation RedactAnnotation => (PDF.RedactAnnotation)Annotation;

    /// <summary>
    /// This is the highlight color shown before the redaction is applied. Only the exact
    /// Colors.Transparent value clears it. Any other color keeps its R, G and B but loses its
    /// alpha, and it reads back as opaque.
    /// </summary>
    public System.Windows.Media.Color? FillColor {
      get => RedactAnnotation.HighlightColor is PDF.Rgb color ? System.Windows.Media.Color.FromRgb(color.R, color.G, color.B) : null;
      set {
        if (value is System.Windows.Media.Color color && color != System.Windows.Media.Colors.Transparent)
          RedactAnnotation.HighlightColor = new PDF.Rgb(color.R, color.G, color.B);
        else
          RedactAnnotation.HighlightColor = null;
        InvalidateContent();
      }
    }

    /// <summary>
    /// This is the interior color used once the redaction is applied. Unlike FillColor, a
    /// transparent color is stored as its RGB, and only null clears it.
    /// </summary>
    public System.Windows.Media.Color? AppliedFillColor {
      get => RedactAnnotation.InteriorColor is PDF.Rgb color ? System.Windows.Media.Color.FromRgb(color.R, color.G, color.B) : null;
      set {
        if (value is System.Windows.Media.Color color)
          RedactAnnotation.InteriorColor = new PDF.Rgb(color.R, color.G, color.B);
        else
          RedactAnnotation.InteriorColor = null;
        InvalidateContent();
      }
    }

    public string OverlayText {
      get => RedactAnnotation.OverlayText;
      set {
        RedactAnnotation.OverlayText = value;
        InvalidateContent();
      }
    }

    public PDF.RichTextStyle DefaultStyle => RedactAnnotation.GetDefaultStyle();

    public AnnotationJustification TextAlignment {
      get => RedactAnnotation.Justification;
      set {
        RedactAnnotation.Justification = value;
        InvalidateContent();
      }
    }

    /// <summary>
    /// The cast to PDF.Annotation makes sure the base type's StrokeOpacity member is the one used.
    /// </summary>
    public byte StrokeOpacity {
      get => ((PDF.Annotation)RedactAnnotation).StrokeOpacity;
      set {
        ((PDF.Annotation)RedactAnnotation).StrokeOpacity = value;
        InvalidateContent();
      }
    }

    /// <summary>
    /// Normal becomes Italic, and any other style, such as oblique, becomes Normal.
    /// </summary>
    private void OnToggleItalic(object sender, ExecutedRoutedEventArgs e) {
      try {
        var style = DefaultStyle;
        if (DefaultStyle.FontStyle == PDF.FontStyle.Normal) {
          style.FontStyle = PDF.FontStyle.Italic;
        } else
          style.FontStyle = PDF.FontStyle.Normal;
        RedactAnnotation.SetDefaultStyle(style);
        InvalidateContent();
      }
      catch (System.Exception) {
      }
    }

    /// <summary>
    /// Weights above 400 reset to 400, and the rest become 700. So 600 gives 400, and 400 or 300
    /// gives 700.
    /// </summary>
    private void OnToggleBold(object sender, ExecutedRoutedEventArgs e) {
      try {
        var style = DefaultStyle;
        if (DefaultStyle.FontWeight > 400) {
          style.FontWeight = 400;
        } else
          style.FontWeight = 700;
        RedactAnnotation.SetDefaultStyle(style);
        InvalidateContent();
      }
      catch (System.Exception) {
      }
    }
  }
}
