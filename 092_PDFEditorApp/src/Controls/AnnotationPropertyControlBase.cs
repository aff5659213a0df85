/*
 * Abstract base for single annotation property editors, giving each a bindable Icon image for its
 * template; the border style and border width controls derive from it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PDFEditorApp.Controls
{
  public abstract class AnnotationPropertyControlBase : Control
  {
    public static readonly DependencyProperty IconProperty
        = DependencyProperty.Register(nameof(Icon), typeof(ImageSource), typeof(AnnotationPropertyControlBase));
    public ImageSource Icon
    {
      get => (ImageSource)GetValue(IconProperty);
      set => SetValue(IconProperty, value);
    }

  }
}
