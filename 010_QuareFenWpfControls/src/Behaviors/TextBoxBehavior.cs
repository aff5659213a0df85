/*
 * Selects all text of a TextBox on a mouse double-click; an attached bool adds or removes the
 * MouseDoubleClick handler whenever it changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QuareFen.Wpf.Controls.Behaviors;

public class TextBoxBehavior
{
    // Attached property to enable Select All on double-click
    public static readonly DependencyProperty SelectAllOnDoubleClickProperty =
        DependencyProperty.RegisterAttached(
            "SelectAllOnDoubleClick",
            typeof(bool),
            typeof(TextBoxBehavior),
            new PropertyMetadata(false, OnSelectAllOnDoubleClickChanged));

    public static bool GetSelectAllOnDoubleClick(DependencyObject obj)
    {
        return (bool)obj.GetValue(SelectAllOnDoubleClickProperty);
    }

    public static void SetSelectAllOnDoubleClick(DependencyObject obj, bool value)
    {
        obj.SetValue(SelectAllOnDoubleClickProperty, value);
    }

    /// <summary>
    /// Runs only on an actual value change, so repeated true settings leave one handler; other
    /// element types keep the value without any effect.
    /// </summary>
    private static void OnSelectAllOnDoubleClickChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is TextBox textBox)
        {
            if ((bool)e.NewValue == true)
            {
                textBox.MouseDoubleClick += TextBox_MouseDoubleClick;
            }
            else
            {
                textBox.MouseDoubleClick -= TextBox_MouseDoubleClick;
            }
        }
    }

    /// <summary>
    /// The handler leaves the event unhandled, so later double-click handlers on the TextBox are
    /// not skipped.
    /// </summary>
    private static void TextBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (sender is TextBox textBox)
        {
            textBox.SelectAll();
        }
    }
}
