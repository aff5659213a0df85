using System.Windows;
using System.Windows.Input;
using MiraLor;
using QuareFen.Wpf.Windows;

namespace PDFEditorApp.Utils;

/// <summary>
/// Contains PDF Extra specific attached properties
/// </summary>
public static class AttachedProperties
{
    /// <summary>
    /// The <see cref="DependencyProperty" /> that indicates whether the dialog has a close button or not.
    /// </summary>
    public static readonly DependencyProperty CanCloseProperty = DependencyProperty.RegisterAttached(
        "CanClose", typeof(bool), typeof(AttachedProperties), new FrameworkPropertyMetadata(true, OnCanClosePropertyChanged));

    /// <summary>
    /// Gets if the dialog has a close button or not.
    /// </summary>
    public static bool GetCanClose(FrameworkElement element)
    {
        return (bool)element.GetValue(CanCloseProperty);
    }

    /// <summary>
    /// Sets if the dialog has a close button or not.
    /// </summary>
    public static void SetCanClose(FrameworkElement element, bool value)
    {
        element.SetValue(CanCloseProperty, value);
    }

    /// <summary>
    /// Applies only to a TileWindow; on other elements the property is stored but has no effect.
    /// </summary>
    private static void OnCanClosePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
    {
        if (dependencyObject is TileWindow tileWindow)
        {
            // The handler is always removed first, so toggling the property repeatedly never
            // attaches it twice.
            tileWindow.PreviewKeyDown -= OnPreviewKeyDown;

            // The caption height is set to 0 in both branches.
            tileWindow.ChromeCaptionHeight = 0;

            // Hiding the close button and the title bar is not enough on its own: the key handler
            // also blocks the keyboard shortcuts.
            if (args.NewValue is bool canClose && !canClose)
            {
                tileWindow.IsCloseEnabled = false;
                tileWindow.IsTitleBarVisible = false;
                tileWindow.PreviewKeyDown += OnPreviewKeyDown;
            }
            else
            {
                tileWindow.IsCloseEnabled = true;
                tileWindow.IsTitleBarVisible = true;
            }
        }
    }

    // Disable Alt+F4 and Alt+Space
    private static void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        // The keys are checked through SystemKey because Alt combinations arrive as system keys.
        // Alt must be the only modifier held.
        if (e.SystemKey == Key.F4 || e.SystemKey == Key.Space)
        {
            if (Keyboard.Modifiers == ModifierKeys.Alt)
            {
                e.Handled = true;
            }
        }
    }
}
