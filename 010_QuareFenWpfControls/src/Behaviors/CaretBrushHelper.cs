/*
 * Attached CaretBrush property that, whenever its value changes, copies the brush onto the
 * CaretBrush of a TextBox or PasswordBox; on any other element the value is only stored.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace QuareFen.Wpf.Controls.Behaviors;

public static class CaretBrushHelper // used to make the caret brush dynamic in textboxes - set the value rather than the default black
{
    public static readonly DependencyProperty CaretBrushProperty =
        DependencyProperty.RegisterAttached("CaretBrush", typeof(Brush), typeof(CaretBrushHelper), new(OnCaretBrushChanged));

    public static Brush GetCaretBrush(DependencyObject obj) => (Brush)obj.GetValue(CaretBrushProperty);

    public static void SetCaretBrush(DependencyObject obj, Brush value) => obj.SetValue(CaretBrushProperty, value);

    /// <summary>
    /// Reads the value back through GetCaretBrush, which here equals e.NewValue; a null value is
    /// passed to the control as is.
    /// </summary>
    private static void OnCaretBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is TextBox t)
        {
            t.CaretBrush = GetCaretBrush(t);
        }
        else if (d is PasswordBox p)
        {
            p.CaretBrush = GetCaretBrush(p);
        }
    }
}
