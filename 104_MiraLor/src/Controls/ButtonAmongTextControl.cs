/*
 * Defines a WPF control whose three dependency properties hold body text, a hyperlink button's
 * caption and the command for that button. The class draws nothing itself, so a control template
 * must bind to these properties to show them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiraLor.Controls;

public class ButtonAmongTextControl : Control
{
    /// <summary>
    /// Defaults to an empty string rather than null, so bindings read "" until a value is set. The
    /// same holds for HyperlinkButtonText.
    /// </summary>
    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string),
        typeof(ButtonAmongTextControl), new PropertyMetadata(string.Empty));

    public static readonly DependencyProperty HyperlinkButtonTextProperty = DependencyProperty.Register(
        nameof(HyperlinkButtonText), typeof(string), typeof(ButtonAmongTextControl),
        new PropertyMetadata(string.Empty));

    /// <summary>
    /// Defaults to null. The getter casts without a check, so callers must handle a null command.
    /// </summary>
    public static readonly DependencyProperty HyperlinkButtonCommandProperty =
        DependencyProperty.Register(nameof(HyperlinkButtonCommand), typeof(ICommand), typeof(ButtonAmongTextControl),
            new PropertyMetadata(null));

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public string HyperlinkButtonText
    {
        get => (string)GetValue(HyperlinkButtonTextProperty);
        set => SetValue(HyperlinkButtonTextProperty, value);
    }

    public ICommand HyperlinkButtonCommand
    {
        get => (ICommand)GetValue(HyperlinkButtonCommandProperty);
        set => SetValue(HyperlinkButtonCommandProperty, value);
    }
}
