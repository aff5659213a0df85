/*
 * Code-behind for a user control that adds a bindable initials font size and loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Mail.Wpf.Views;

public partial class AddressPortraitView : UserControl
{
    /// <summary>
    /// Unset instances read 12.0, and as a dependency property it can be bound or styled from
    /// markup.
    /// </summary>
    public static readonly DependencyProperty InitialsFontSizeProperty = DependencyProperty.Register(
        nameof(InitialsFontSize), typeof(double), typeof(AddressPortraitView), new PropertyMetadata(12.0));

    public double InitialsFontSize
    {
        get => (double)GetValue(InitialsFontSizeProperty);
        set => SetValue(InitialsFontSizeProperty, value);
    }

    public AddressPortraitView()
    {
        InitializeComponent();
    }
}
