/*
 * Code-behind for a user control that loads its XAML and exposes one dependency property
 * controlling its subscription label's visibility.
 */
using System.Windows;
using System.Windows.Controls;

namespace SynchronizerApp.Upgrade.Controls;

public partial class ExtendSubscriptionControl : UserControl
{
    /// <summary>
    /// Defaults to Visible, so the label shows unless a caller sets or binds another value.
    /// </summary>
    public static readonly DependencyProperty SubscriptionLabelVisibilityProperty =
        DependencyProperty.Register(nameof(SubscriptionLabelVisibility), typeof(Visibility), typeof(ExtendSubscriptionControl), new PropertyMetadata(Visibility.Visible));

    public ExtendSubscriptionControl()
    {
        InitializeComponent();
    }

    public Visibility SubscriptionLabelVisibility
    {
        get => (Visibility)GetValue(SubscriptionLabelVisibilityProperty);
        set => SetValue(SubscriptionLabelVisibilityProperty, value);
    }
}
