/*
 * Exposes two bindable flags on a content container for annotation properties. IsActive defaults
 * to false. HasModifiableProperties defaults to true through its metadata, so the container counts
 * as having editable properties unless a binding or style sets it otherwise.
 */
using System.Windows;
using System.Windows.Controls;

namespace PDFEditorApp.Controls
{
  public class AnnotationPropertiesControl : ContentControl
  {
    public static readonly DependencyProperty IsActiveProperty =
        DependencyProperty.Register(nameof(IsActive), typeof(bool), typeof(AnnotationPropertiesControl));

    public bool IsActive
    {
      get => (bool)GetValue(IsActiveProperty);
      set => SetValue(IsActiveProperty, value);
    }

    public static readonly DependencyProperty HasModifiablePropertiesProperty =
        DependencyProperty.Register(nameof(HasModifiableProperties), typeof(bool), typeof(AnnotationPropertiesControl),
            new PropertyMetadata(true));
    public bool HasModifiableProperties
    {
      get => (bool)GetValue(HasModifiablePropertiesProperty);
      set => SetValue(HasModifiablePropertiesProperty, value);
    }
  }
}
